// Standard deviation of each vector over the window [START_INDEX, START_INDEX + RANGE) (the
// noise level), so the data come out in noise units. A silent window (noise-free data) takes
// the vector's peak as FULL_SCALE noise units instead.
// One invocation per vector (slot).

layout(std430, binding = 0) readonly buffer ReadyData { float readyData[]; };
layout(std430, binding = 1) writeonly buffer StdData { float stdData[]; };

const float FULL_SCALE = 256.0;

void main()
{
    int slot = int(gl_GlobalInvocationID.x);
    int base = slot * VECTOR_LENGTH + START_INDEX;

    float sum = 0.0;
    for (int i = 0; i < RANGE; i++)
        sum += readyData[base + i];
    float mean = sum / float(RANGE);

    float sumSquares = 0.0;
    for (int i = 0; i < RANGE; i++)
    {
        float value = readyData[base + i] - mean;
        sumSquares += value * value;
    }
    float deviation = sqrt(sumSquares / float(RANGE));

    if (deviation < 1e-6)
    {
        int start = slot * VECTOR_LENGTH;
        deviation = 0.0;
        for (int i = 0; i < VECTOR_LENGTH; i++)
            deviation = max(deviation, abs(readyData[start + i]));
        deviation /= FULL_SCALE;
    }

    stdData[slot] = deviation;
}

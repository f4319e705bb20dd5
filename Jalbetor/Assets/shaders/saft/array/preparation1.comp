// DC level of each vector: the mean of its first RANGE samples.
// One invocation per vector (slot).

layout(std430, binding = 0) readonly buffer InputData { float inputData[]; };
layout(std430, binding = 1) writeonly buffer SumData { float sumData[]; };

void main()
{
    int slot = int(gl_GlobalInvocationID.x);
    int base = slot * VECTOR_LENGTH;

    float sum = 0.0;
    for (int i = 0; i < RANGE; i++)
        sum += inputData[base + i];

    sumData[slot] = sum / float(RANGE);
}

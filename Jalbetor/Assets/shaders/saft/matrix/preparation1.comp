// DC level of each signal: the mean of its first RANGE samples. One invocation per signal.

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) writeonly buffer SumData { float sumData[]; };

void main()
{
    int v = int(gl_GlobalInvocationID.x);
    int base = v * VECTOR_LENGTH;

    float sum = 0.0;
    for (int i = 0; i < RANGE; i++)
        sum += signalData[base + i];

    sumData[v] = sum / float(RANGE);
}

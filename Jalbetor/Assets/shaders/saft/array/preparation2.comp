// Removes the DC level and scales the raw ADC samples to -1..1 into the ready buffer.
// Samples at or beyond the ADC level are flagged in the overflow buffer, so SAFT skips them;
// the int after the last flag counts the flagged samples.

layout(std430, binding = 0) readonly buffer SumData { float sumData[]; };
layout(std430, binding = 1) readonly buffer InputData { float inputData[]; };
layout(std430, binding = 2) writeonly buffer ReadyData { float readyData[]; };
layout(std430, binding = 3) buffer OverflowData { int overflowData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int slot = int(gl_GlobalInvocationID.y);
    int index = slot * VECTOR_LENGTH + i;

    float value = inputData[index];
    if (abs(value) >= float(INPUT_LEVEL))
    {
        overflowData[index] = 1;
        atomicAdd(overflowData[overflowData.length() - 1], 1);
    }

    readyData[index] = (value - sumData[slot]) / float(INPUT_LEVEL);
}

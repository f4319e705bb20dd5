// Removes the DC level in place; with INPUT_LEVEL the ADC samples are also scaled to -1..1.
// Grid: x = sample, y = signal.

layout(std430, binding = 0) readonly buffer SumData { float sumData[]; };
layout(std430, binding = 1) buffer SignalData { float signalData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int v = int(gl_GlobalInvocationID.y);
    int index = v * VECTOR_LENGTH + i;

    float value = signalData[index] - sumData[v];
#ifdef INPUT_LEVEL
    value /= float(INPUT_LEVEL);
#endif
    signalData[index] = value;
}

// Complex band-pass filter (analytic signal) of every signal:
// out[v][i] = sum_j x[v][i + j + FILTER_SHIFT] * taps[j], zero outside the signal, divided by
// half the taps' magnitude sum, so a sine at the operating frequency keeps its amplitude.
// Grid: x = sample, y = signal.

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) readonly buffer TapData { vec2 taps[]; };
layout(std430, binding = 2) writeonly buffer ComplexData { vec2 complexData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int v = int(gl_GlobalInvocationID.y);
    int base = v * VECTOR_LENGTH;

    vec2 sum = vec2(0.0);
    float gain = 0.0;
    for (int j = 0; j < FILTER_LENGTH; j++)
    {
        gain += length(taps[j]);
        int index = i + j + FILTER_SHIFT;
        if (index >= 0 && index < VECTOR_LENGTH)
            sum += signalData[base + index] * taps[j];
    }

    complexData[base + i] = sum / max(0.5 * gain, 1e-12);
}

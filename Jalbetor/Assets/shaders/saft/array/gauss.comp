// Complex band-pass filter: a Gaussian-windowed complex exponential at the operating frequency
// turns each real vector into its analytic signal, whose magnitude is the echo envelope.
// out[v][i] = pef[i] * sum_j x[v][i + j + FILTER_SHIFT] * taps[j], zero outside the vector;
// the pulse-echo window pef suppresses the first samples (transmitter ring-down). The sum is
// divided by half the taps' magnitude sum, so a sine at the operating frequency keeps its amplitude.
// Grid: x = sample, y = vector.

layout(std430, binding = 0) readonly buffer ReadyData { float readyData[]; };
layout(std430, binding = 1) readonly buffer TapData { vec2 taps[]; };
layout(std430, binding = 2) readonly buffer PulseEchoData { float pulseEcho[]; };
layout(std430, binding = 3) writeonly buffer ComplexData { vec2 complexData[]; };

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
            sum += readyData[base + index] * taps[j];
    }

    complexData[base + i] = sum / max(0.5 * gain, 1e-12) * pulseEcho[i];
}

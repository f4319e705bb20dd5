// Divides each signal by its level from normalization1, in place; a silent signal stays as it is.
// Grid: x = sample, y = signal.

layout(std430, binding = 0) readonly buffer StdData { float stdData[]; };
layout(std430, binding = 1) buffer SignalData { float signalData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int v = int(gl_GlobalInvocationID.y);

    float deviation = stdData[v];
    if (deviation > 0.0)
        signalData[v * VECTOR_LENGTH + i] /= deviation;
}

// Divides every sample by its vector's level from normalization1; a silent vector stays as it is.

layout(std430, binding = 0) readonly buffer StdData { float stdData[]; };
layout(std430, binding = 1) buffer ReadyData { float readyData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int slot = int(gl_GlobalInvocationID.y);

    float deviation = stdData[slot];
    if (deviation > 0.0)
        readyData[slot * VECTOR_LENGTH + i] /= deviation;
}

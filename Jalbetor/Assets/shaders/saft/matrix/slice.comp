// Cuts one slice (u_sliceIndex) out of the reconstructed volume, or with RANGE the maximum over
// slices u_startIndex..u_endIndex. Grid: x, y = pixel.

layout(std430, binding = 0) readonly buffer VolumeData { float volumeData[]; };
layout(std430, binding = 1) writeonly buffer OutputData { float outputData[]; };

#ifdef RANGE
uniform int u_startIndex;
uniform int u_endIndex;
#else
uniform int u_sliceIndex;
#endif

void main()
{
    int index = int(gl_GlobalInvocationID.y) * DATA_WIDTH + int(gl_GlobalInvocationID.x);

#ifdef RANGE
    float value = 0.0;
    for (int z = u_startIndex; z <= u_endIndex; z++)
        value = max(value, volumeData[z * DATA_LENGTH + index]);
#else
    float value = volumeData[u_sliceIndex * DATA_LENGTH + index];
#endif

    outputData[index] = value;
}

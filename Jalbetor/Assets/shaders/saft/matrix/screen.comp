// Colours one slice (or with RANGE the maximum over a slice range) of the reconstructed volume:
// table(clamp(value * u_gain, 0, 1)), and table(0) below u_threshold.

layout(std430, binding = 0) readonly buffer VolumeData { float volumeData[]; };
layout(std430, binding = 1) writeonly buffer OutputData { vec4 outputData[]; };

uniform float u_gain;
uniform float u_threshold;
uniform highp sampler2D u_colorTable;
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

    float level = clamp(value * u_gain, 0.0, 1.0);
    if (level < u_threshold)
        level = 0.0;

    outputData[index] = textureLod(u_colorTable, vec2(level, 0.5), 0.0);
}

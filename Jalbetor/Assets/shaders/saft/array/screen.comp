// Colours the image: table(clamp(value * u_gain, 0, 1)), and table(0) below u_threshold.

layout(std430, binding = 0) readonly buffer InputData { float inputData[]; };
layout(std430, binding = 1) writeonly buffer OutputData { vec4 outputData[]; };

uniform float u_gain;
uniform float u_threshold;
uniform highp sampler2D u_colorTable;

void main()
{
    int index = int(gl_GlobalInvocationID.y) * DATA_WIDTH + int(gl_GlobalInvocationID.x);

    float level = clamp(inputData[index] * u_gain, 0.0, 1.0);
    if (level < u_threshold)
        level = 0.0;

    outputData[index] = textureLod(u_colorTable, vec2(level, 0.5), 0.0);
}

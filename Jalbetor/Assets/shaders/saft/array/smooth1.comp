// Horizontal pass of the box filter: one invocation per image row sums the 2 * u_halfSize + 1
// neighbours of every pixel (edges clamped) into the scratch buffer.

layout(std430, binding = 0) readonly buffer ImageData { float imageData[]; };
layout(std430, binding = 1) writeonly buffer ScratchData { float scratchData[]; };

uniform int u_halfSize;

void main()
{
    int row = int(gl_GlobalInvocationID.x) * DATA_WIDTH;

    for (int x = 0; x < DATA_WIDTH; x++)
    {
        float sum = 0.0;
        for (int dx = -u_halfSize; dx <= u_halfSize; dx++)
            sum += imageData[row + clamp(x + dx, 0, DATA_WIDTH - 1)];
        scratchData[row + x] = sum;
    }
}

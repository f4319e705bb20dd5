// Vertical pass of the box filter: one invocation per image column sums the row sums of
// smooth1 over 2 * u_halfSize + 1 rows (edges clamped) and scales by u_factor (1 / size^2).

layout(std430, binding = 0) readonly buffer ScratchData { float scratchData[]; };
layout(std430, binding = 1) writeonly buffer ImageData { float imageData[]; };

uniform int u_halfSize;
uniform float u_factor;

void main()
{
    int x = int(gl_GlobalInvocationID.x);

    for (int y = 0; y < DATA_HEIGHT; y++)
    {
        float sum = 0.0;
        for (int dy = -u_halfSize; dy <= u_halfSize; dy++)
            sum += scratchData[clamp(y + dy, 0, DATA_HEIGHT - 1) * DATA_WIDTH + x];
        imageData[y * DATA_WIDTH + x] = sum * u_factor;
    }
}

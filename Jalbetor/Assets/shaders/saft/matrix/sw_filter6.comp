// Ka[b][pair] = the candidate gain with the smallest residual. Grid: x = pair, y = offset.

layout(std430, binding = 0) readonly buffer MpData { vec2 mpData[]; };
layout(std430, binding = 1) writeonly buffer KaData { float kaData[]; };

void main()
{
    int pair = int(gl_GlobalInvocationID.x);
    int b = int(gl_GlobalInvocationID.y);
    int base = b * MP_ITEM_SIZE + pair * KAIN;

    vec2 best = mpData[base];
    for (int k = 1; k < KAIN; k++)
    {
        vec2 candidate = mpData[base + k];
        if (candidate.y < best.y)
            best = candidate;
    }

    kaData[b * VECTOR_COUNT + pair] = best.x;
}

// Ka[pair] = the candidate gain with the smallest residual. One invocation per pair.

layout(std430, binding = 0) readonly buffer KaiData { vec2 kaiData[]; };
layout(std430, binding = 1) writeonly buffer KaData { float kaData[]; };

void main()
{
    int pair = int(gl_GlobalInvocationID.x);

    vec2 best = kaiData[pair * KAIN];
    for (int k = 1; k < KAIN; k++)
    {
        vec2 candidate = kaiData[pair * KAIN + k];
        if (candidate.y < best.y)
            best = candidate;
    }

    kaData[pair] = best.x;
}

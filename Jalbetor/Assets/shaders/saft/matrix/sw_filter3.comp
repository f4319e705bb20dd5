// RMS of each window Za[b][pair] (0 for pairs that do not belong to offset b).
// Grid: x = pair, y = offset.

layout(std430, binding = 0) readonly buffer ZaData { float zaData[]; };
layout(std430, binding = 1) writeonly buffer DZaData { float dzaData[]; };

void main()
{
    int pair = int(gl_GlobalInvocationID.x);
    int b = int(gl_GlobalInvocationID.y);
    int base = b * ZA_ITEM_SIZE + pair * TIME1;

    float sum = 0.0;
    for (int t = 0; t < TIME1; t++)
        sum += zaData[base + t] * zaData[base + t];

    dzaData[b * VECTOR_COUNT + pair] = sqrt(sum / float(TIME1));
}

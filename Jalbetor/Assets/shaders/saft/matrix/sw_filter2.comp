// Copies the first TIME1 samples of each pair of offset b into Za[b][pair].
// Grid: x = time, y = slot, z = offset.

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) readonly buffer BaseIndData { int baseInd[]; };
layout(std430, binding = 2) writeonly buffer ZaData { float zaData[]; };

void main()
{
    int t = int(gl_GlobalInvocationID.x);
    int slot = int(gl_GlobalInvocationID.y);
    int b = int(gl_GlobalInvocationID.z);

    int pair = baseInd[b * BASE_ITEM_SIZE + slot] - 1;
    if (pair < 0)
        return;

    zaData[b * ZA_ITEM_SIZE + pair * TIME1 + t] = signalData[pair * VECTOR_LENGTH + t];
}

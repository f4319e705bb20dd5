// Subtracts the fitted template from each pair of offset b in place, over the samples of the
// grid's x extent: signal[pair][t] -= Ka[b][pair] * template[b][t]. Every pair belongs to one
// (offset, slot) only, so no two invocations write the same sample.
// Grid: x = time, y = slot, z = offset.

layout(std430, binding = 0) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 1) readonly buffer KaData { float kaData[]; };
layout(std430, binding = 2) readonly buffer BaseIndData { int baseInd[]; };
layout(std430, binding = 3) buffer SignalData { float signalData[]; };

void main()
{
    int t = int(gl_GlobalInvocationID.x);
    int slot = int(gl_GlobalInvocationID.y);
    int b = int(gl_GlobalInvocationID.z);

    int pair = baseInd[b * BASE_ITEM_SIZE + slot] - 1;
    if (pair < 0)
        return;

    signalData[pair * VECTOR_LENGTH + t] -= kaData[b * VECTOR_COUNT + pair] * templateData[b * VECTOR_LENGTH + t];
}

// Direct-wave template per sensor offset b: the mean over the pairs listed for b in baseInd
// (pair index + 1, 0 = empty slot) of their samples before u_timeCount. All those pairs have
// the same sensor distance, so their direct waves line up while echoes do not.
// Grid: x = sample, y = offset.

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) readonly buffer BaseIndData { int baseInd[]; };
layout(std430, binding = 2) readonly buffer BaseNumData { int baseNum[]; };
layout(std430, binding = 3) writeonly buffer TemplateData { float templateData[]; };

uniform int u_timeCount;

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int b = int(gl_GlobalInvocationID.y);

    float value = 0.0;
    int count = baseNum[b];
    if (count > 0 && i < u_timeCount)
    {
        for (int slot = 0; slot < BASE_ITEM_SIZE; slot++)
        {
            int pair = baseInd[b * BASE_ITEM_SIZE + slot] - 1;
            if (pair >= 0)
                value += signalData[pair * VECTOR_LENGTH + i];
        }
        value /= float(count);
    }

    templateData[b * VECTOR_LENGTH + i] = value;
}

// Gain search for pair y of offset z: candidate k gives g = k / (KAIN - 1) * RMS(Za) /
// RMS(template) and the residual energy of Za - g * template over TIME1 samples.
// Mp[b][pair][k] = (gain, residual). Pairs outside the offset (RMS 0) get (0, 0).
// Grid: x = candidate, y = pair, z = offset.

layout(std430, binding = 0) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 1) readonly buffer ZaData { float zaData[]; };
layout(std430, binding = 2) readonly buffer DZaData { float dzaData[]; };
layout(std430, binding = 3) readonly buffer DusData { float dusData[]; };
layout(std430, binding = 4) writeonly buffer MpData { vec2 mpData[]; };

void main()
{
    int k = int(gl_GlobalInvocationID.x);
    int pair = int(gl_GlobalInvocationID.y);
    int b = int(gl_GlobalInvocationID.z);
    int index = b * MP_ITEM_SIZE + pair * KAIN + k;

    float zaStd = dzaData[b * VECTOR_COUNT + pair];
    float templateStd = dusData[b];
    if (zaStd <= 0.0 || templateStd <= 1e-12)
    {
        mpData[index] = vec2(0.0);
        return;
    }

    float gain = float(k) / float(KAIN - 1) * zaStd / templateStd;
    int zaBase = b * ZA_ITEM_SIZE + pair * TIME1;
    int templateBase = b * VECTOR_LENGTH;

    float residual = 0.0;
    for (int t = 0; t < TIME1; t++)
    {
        float difference = zaData[zaBase + t] - gain * templateData[templateBase + t];
        residual += difference * difference;
    }

    mpData[index] = vec2(gain, residual);
}

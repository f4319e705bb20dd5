// Gain search: for pair y and candidate k (0..KAIN-1) the gain g = k / (KAIN - 1) * Za RMS /
// template RMS (the least-squares gain never exceeds that ratio) and the residual energy of
// Za - g * template over TIME1 samples. Kai[pair][k] = (gain, residual).

layout(std430, binding = 0) readonly buffer ZaData { float zaData[]; };
layout(std430, binding = 1) readonly buffer ZaStdData { float zaStdData[]; };
layout(std430, binding = 2) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 3) readonly buffer ParamsData { float paramsData[]; };
layout(std430, binding = 4) writeonly buffer KaiData { vec2 kaiData[]; };

void main()
{
    int k = int(gl_GlobalInvocationID.x);
    int pair = int(gl_GlobalInvocationID.y);

    float templateStd = paramsData[0];
    float gain = templateStd > 1e-12
        ? float(k) / float(KAIN - 1) * zaStdData[pair] / templateStd
        : 0.0;

    float residual = 0.0;
    for (int t = 0; t < TIME1; t++)
    {
        float difference = zaData[pair * TIME1 + t] - gain * templateData[t];
        residual += difference * difference;
    }

    kaiData[pair * KAIN + k] = vec2(gain, residual);
}

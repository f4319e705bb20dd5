// RMS of the template over its first TIME1 samples; the gain search of sw_limit3_3 is
// scaled by it.

layout(std430, binding = 0) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 1) writeonly buffer ParamsData { float paramsData[]; };

void main()
{
    float sum = 0.0;
    for (int t = 0; t < TIME1; t++)
        sum += templateData[t] * templateData[t];

    paramsData[0] = sqrt(sum / float(TIME1));
}

// RMS of each offset's template over its first TIME1 samples. One invocation per offset.

layout(std430, binding = 0) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 1) writeonly buffer DusData { float dusData[]; };

void main()
{
    int b = int(gl_GlobalInvocationID.x);
    int base = b * VECTOR_LENGTH;

    float sum = 0.0;
    for (int t = 0; t < TIME1; t++)
        sum += templateData[base + t] * templateData[base + t];

    dusData[b] = sqrt(sum / float(TIME1));
}

// RMS of each pair's window Za[pair][0..TIME1). One invocation per pair.

layout(std430, binding = 0) readonly buffer ZaData { float zaData[]; };
layout(std430, binding = 1) writeonly buffer ZaStdData { float zaStdData[]; };

void main()
{
    int pair = int(gl_GlobalInvocationID.x);

    float sum = 0.0;
    for (int t = 0; t < TIME1; t++)
    {
        float value = zaData[pair * TIME1 + t];
        sum += value * value;
    }

    zaStdData[pair] = sqrt(sum / float(TIME1));
}

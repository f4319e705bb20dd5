// Mean vector per sensor spacing: row r holds, for every sample, the mean of all pairs whose
// sensors are r + 1 apart. Pairs (k, s), k < s, are numbered k-major, so pair (k, k + r + 1)
// has index c_ns[k] + r. The direct wave is alike in all pairs of one spacing, echoes are not.
// Grid: x = sample, y = spacing row (0..SENSOR_COUNT - 2).

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) writeonly buffer SpacingData { float spacingData[]; };

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    int row = int(gl_GlobalInvocationID.y);
    int count = SENSOR_COUNT - 1 - row;

    float sum = 0.0;
    for (int k = 0; k < count; k++)
        sum += signalData[(c_ns[k] + row) * VECTOR_LENGTH + i];

    spacingData[row * VECTOR_LENGTH + i] = sum / float(count);
}

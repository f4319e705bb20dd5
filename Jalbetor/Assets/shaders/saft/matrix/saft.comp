// Delay-and-sum (SAFT) over all transmitter/receiver pairs of the matrix, one slice per z.
// Voxel (x, y, z): P = (u_posX + x * u_resolution, z * u_recStep - u_posZ) on the surface plane
// in mm, depth y * u_resolution mm. Sensor s sits at coords[s] on the surface; signal
// tx * SENSORS_COUNT + rx has the echo at (|P - S_tx| + |P - S_rx|) * u_freqSpeed + u_delay
// samples. In crack detection only pairs across the two column halves (crack[pair] == 1) count.
// Output: magnitude of the mean analytic sample, * OUTPUT_FACTOR / OUTPUT_SCALE, at
// z * DATA_LENGTH + y * DATA_WIDTH + x.

layout(std430, binding = 0) readonly buffer ComplexData { vec2 complexData[]; };
layout(std430, binding = 1) readonly buffer CoordData { vec2 coords[]; };
layout(std430, binding = 2) readonly buffer CrackData { int crackData[]; };
layout(std430, binding = 3) writeonly buffer OutputData { float outputData[]; };

uniform float u_resolution;
uniform float u_recStep;
uniform float u_posX;
uniform float u_posZ;
uniform int u_crackDetection;
uniform float u_freqSpeed;
uniform float u_delay;

void main()
{
    int x = int(gl_GlobalInvocationID.x);
    int y = int(gl_GlobalInvocationID.y);
    int z = int(gl_GlobalInvocationID.z);

    vec2 surface = vec2(u_posX + float(x) * u_resolution, float(z) * u_recStep - u_posZ);
    float depth = float(y) * u_resolution;

    float times[SENSORS_COUNT];
    for (int s = 0; s < SENSORS_COUNT; s++)
        times[s] = length(vec3(surface - coords[s], depth)) * u_freqSpeed;

    vec2 sum = vec2(0.0);
    int count = 0;
    for (int tx = 0; tx < SENSORS_COUNT; tx++)
    {
        for (int rx = 0; rx < SENSORS_COUNT; rx++)
        {
            int pair = tx * SENSORS_COUNT + rx;
            if (pair >= VECTOR_COUNT || (u_crackDetection != 0 && crackData[pair] == 0))
                continue;

            float time = times[tx] + times[rx] + u_delay;
            int index = int(floor(time));
            if (index < 0 || index + 1 >= VECTOR_LENGTH)
                continue;

            int base = pair * VECTOR_LENGTH + index;
            sum += mix(complexData[base], complexData[base + 1], time - float(index));
            count++;
        }
    }

    float value = count > 0 ? length(sum) / float(count) * float(OUTPUT_FACTOR) / float(OUTPUT_SCALE) : 0.0;
    outputData[z * DATA_LENGTH + y * DATA_WIDTH + x] = value;
}

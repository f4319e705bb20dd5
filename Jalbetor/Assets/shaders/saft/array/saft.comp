// Delay-and-sum (SAFT) B-scan from the pitch-catch pairs of a line array.
// Pixel (x, y): lateral position x * u_resolution - u_pos0 mm from the array centre, depth
// y * u_resolution mm. Sensors lie on the surface at SENSOR_STEP mm pitch, centred. For pair
// (k, s), k < s, numbered k-major, the echo time is (|P - E_k| + |P - E_s|) * u_freqSpeed +
// u_delay samples; the analytic samples there are interpolated and summed, samples flagged as
// ADC overflow are left out, and the output is the magnitude of the mean over OUTPUT_SCALE.

layout(std430, binding = 0) readonly buffer ComplexData { vec2 complexData[]; };
layout(std430, binding = 1) readonly buffer OverflowData { int overflowData[]; };
layout(std430, binding = 2) writeonly buffer OutputData { float outputData[]; };

uniform float u_resolution;
uniform float u_pos0;
uniform float u_freqSpeed;
uniform float u_delay;

void main()
{
    int x = int(gl_GlobalInvocationID.x);
    int y = int(gl_GlobalInvocationID.y);

    vec2 point = vec2(float(x) * u_resolution - u_pos0, float(y) * u_resolution);

    float distances[SENSORS_COUNT];
    for (int k = 0; k < SENSORS_COUNT; k++)
    {
        float position = (float(k) - 0.5 * float(SENSORS_COUNT - 1)) * float(SENSOR_STEP);
        distances[k] = length(point - vec2(position, 0.0));
    }

    vec2 sum = vec2(0.0);
    int pair = 0;
    for (int k = 0; k < SENSORS_COUNT - 1; k++)
    {
        for (int s = k + 1; s < SENSORS_COUNT; s++, pair++)
        {
            if (pair >= VECTOR_COUNT)
                break;

            float time = (distances[k] + distances[s]) * u_freqSpeed + u_delay;
            int index = int(floor(time));
            if (index < 0 || index + 1 >= VECTOR_LENGTH)
                continue;

            int base = pair * VECTOR_LENGTH + index;
            if (overflowData[base] != 0 || overflowData[base + 1] != 0)
                continue;

            sum += mix(complexData[base], complexData[base + 1], time - float(index));
        }
    }

    outputData[y * DATA_WIDTH + x] = length(sum) / (float(VECTOR_COUNT) * float(OUTPUT_SCALE));
}

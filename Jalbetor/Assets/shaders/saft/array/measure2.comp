// Speed and delay from the arrivals of the SENSOR_COUNT - 1 spacings (d + 1) * SENSOR_STEP mm:
// a robust line fit t = x / v + delay (median of the pairwise slopes, then median intercept).
// out[0] = speed in m/s (clamped to VELOCITY_MIN..VELOCITY_MAX mm/us), out[1] = delay in samples.

layout(std430, binding = 0) readonly buffer ArrivalData { int arrivalData[]; };
layout(std430, binding = 1) writeonly buffer OutputData { float outputData[]; };

const int COUNT = SENSOR_COUNT - 1;
const int SLOPES = COUNT * (COUNT - 1) / 2;

float median(inout float values[SLOPES], int count)
{
    for (int i = 1; i < count; i++)
    {
        float value = values[i];
        int j = i - 1;
        while (j >= 0 && values[j] > value)
        {
            values[j + 1] = values[j];
            j--;
        }
        values[j + 1] = value;
    }
    return (count % 2 == 1) ? values[count / 2] : 0.5 * (values[count / 2 - 1] + values[count / 2]);
}

void main()
{
    float values[SLOPES];
    int n = 0;
    for (int a = 0; a < COUNT; a++)
    {
        for (int b = a + 1; b < COUNT; b++)
        {
            float dx = float(b - a) * float(SENSOR_STEP);
            values[n++] = float(arrivalData[b] - arrivalData[a]) / dx;
        }
    }
    float slope = median(values, SLOPES);

    float speed = slope > 0.0 ? 1.0 / slope : float(VELOCITY_MAX);
    speed = clamp(speed, float(VELOCITY_MIN), float(VELOCITY_MAX));
    slope = 1.0 / speed;

    for (int d = 0; d < COUNT; d++)
        values[d] = float(arrivalData[d]) - slope * float(d + 1) * float(SENSOR_STEP);
    float delay = median(values, COUNT);

    outputData[0] = speed * 1000.0;
    outputData[1] = delay;
}

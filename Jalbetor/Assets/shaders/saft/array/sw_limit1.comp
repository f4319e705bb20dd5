// Direct-wave template of one spacing class, gated around the expected arrival
// t = d * 1000 / u_speed + u_delay samples (d in mm, speed in m/s, 1 sample = 1 us).
// Single class: row u_sensorIndex of the spacing means, in absolute time.
// MULTI: the rows of spacings SENSOR_START..SENSOR_END, each shifted back by its own travel
// time d * 1000 / u_speed and averaged, so the template is in time relative to that shift.

layout(std430, binding = 0) readonly buffer SpacingData { float spacingData[]; };
layout(std430, binding = 1) writeonly buffer TemplateData { float templateData[]; };

uniform float u_speed;
uniform int u_delay;
#ifndef MULTI
uniform int u_sensorIndex;
#endif

const int GATE_BEFORE = 20;
const int GATE_AFTER = 120;

int travelTime(int spacing)
{
    return int(round(float(spacing) * float(SENSOR_STEP) * 1000.0 / max(u_speed, 1.0)));
}

void main()
{
    int i = int(gl_GlobalInvocationID.x);
    float value = 0.0;

#ifdef MULTI
    if (i >= u_delay - GATE_BEFORE && i <= u_delay + GATE_AFTER)
    {
        float count = 0.0;
        for (int spacing = SENSOR_START; spacing <= SENSOR_END; spacing++)
        {
            int j = i + travelTime(spacing);
            if (j < VECTOR_LENGTH)
            {
                value += spacingData[(spacing - 1) * VECTOR_LENGTH + j];
                count += 1.0;
            }
        }
        value = count > 0.0 ? value / count : 0.0;
    }
#else
    int arrival = travelTime(u_sensorIndex + 1) + u_delay;
    if (i >= arrival - GATE_BEFORE && i <= arrival + GATE_AFTER)
        value = spacingData[u_sensorIndex * VECTOR_LENGTH + i];
#endif

    templateData[i] = value;
}

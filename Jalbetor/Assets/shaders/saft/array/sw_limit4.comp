// Subtracts the fitted template from each pair of the class, in place:
// signal[pair][t + offset] -= Ka[pair] * template[t] over the TIME1 samples of the grid.
// MULTI: offset is the travel time of the pair's spacing, as in sw_limit2.
// Grid: x = time, y = index into u_sigAscans.

layout(std430, binding = 0) readonly buffer TemplateData { float templateData[]; };
layout(std430, binding = 1) readonly buffer KaData { float kaData[]; };
layout(std430, binding = 2) buffer SignalData { float signalData[]; };

#ifdef MULTI
uniform float u_speed;
#endif

void main()
{
    int t = int(gl_GlobalInvocationID.x);
    int j = int(gl_GlobalInvocationID.y);
    int pair = u_sigAscans[j];

    int offset = 0;
#ifdef MULTI
    offset = int(round(float(u_sigIndexAscans[j]) * float(SENSOR_STEP) * 1000.0 / max(u_speed, 1.0)));
#endif

    int index = t + offset;
    if (index < VECTOR_LENGTH)
        signalData[pair * VECTOR_LENGTH + index] -= kaData[pair] * templateData[t];
}

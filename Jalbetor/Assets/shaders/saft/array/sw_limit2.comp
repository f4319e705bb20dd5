// Copies the first TIME1 samples of each pair of the class (u_sigAscans) into Za[pair].
// MULTI: each pair's window starts at the travel time of its spacing (u_sigIndexAscans),
// matching the template of sw_limit1.
// Grid: x = time (0..TIME1), y = index into u_sigAscans.

layout(std430, binding = 0) readonly buffer SignalData { float signalData[]; };
layout(std430, binding = 1) writeonly buffer ZaData { float zaData[]; };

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
    zaData[pair * TIME1 + t] = index < VECTOR_LENGTH ? signalData[pair * VECTOR_LENGTH + index] : 0.0;
}

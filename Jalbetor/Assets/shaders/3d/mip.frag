// Maximum intensity projection of the 3D store. Each front face fragment casts a ray from the
// camera (box-local position -u_cameraCorrection) through its box-local position, marches to
// the box exit in steps of u_rayStep of the largest box edge and keeps the largest voxel.
// Box x -> store x, box y -> store row (top of the box = row 0), box z (+ u_boundStart) ->
// store slice; u_offsetX/u_offsetZ shift into a larger map store. The maximum is coloured as
// table(clamp(max * u_gain, 0, 1)) with that level as alpha; fragments below u_threshold are
// dropped.

precision highp float;
precision highp sampler3D;

in vec3 v_position;

uniform vec3 u_boxSize;
uniform vec3 u_realBoxSize;
uniform vec3 u_dataIndex;
uniform vec3 u_cameraCorrection;
uniform float u_rayStep;
uniform float u_threshold;
uniform float u_gain;
uniform float u_boundStart;
uniform int u_offsetX;
uniform int u_offsetZ;
uniform sampler3D u_volumeSampler;
uniform sampler2D u_colorTable;

out vec4 fragColor;

const int MAX_STEPS = 2048;

float voxel(vec3 p)
{
    vec3 scaled = vec3(p.x, u_realBoxSize.y - p.y, p.z + u_boundStart) / u_realBoxSize * u_dataIndex;
    ivec3 index = ivec3(round(scaled)) + ivec3(u_offsetX, 0, u_offsetZ);
    index = clamp(index, ivec3(0), textureSize(u_volumeSampler, 0) - 1);
    return texelFetch(u_volumeSampler, index, 0).r;
}

void main()
{
    vec3 camera = -u_cameraCorrection;
    vec3 direction = normalize(v_position - camera);
    vec3 safe = vec3(abs(direction.x) < 1e-6 ? 1e-6 : direction.x,
                     abs(direction.y) < 1e-6 ? 1e-6 : direction.y,
                     abs(direction.z) < 1e-6 ? 1e-6 : direction.z);

    vec3 t0 = -v_position / safe;
    vec3 t1 = (u_boxSize - v_position) / safe;
    vec3 far = max(t0, t1);
    float exit = max(min(min(far.x, far.y), far.z), 0.0);

    float step = max(u_rayStep * max(max(u_realBoxSize.x, u_realBoxSize.y), u_realBoxSize.z), 1e-4);
    float maximum = 0.0;
    float t = 0.0;
    for (int i = 0; i < MAX_STEPS && t <= exit; i++, t += step)
        maximum = max(maximum, voxel(v_position + direction * t));

    float level = clamp(maximum * u_gain, 0.0, 1.0);
    if (level <= 0.0 || level < u_threshold)
        discard;

    fragColor = vec4(texture(u_colorTable, vec2(level, 0.5)).rgb, level);
}

// Writes a reconstruction (x + y * DATA_WIDTH + z * DATA_LENGTH) into the 3D store at
// (x + u_xOffset, y, z + u_zOffset); with u_mip the store keeps the larger of old and new.
// Voxels outside the store are skipped. Grid: x, y = pixel, z = slice.

layout(r32f, binding = 0) uniform highp image3D u_store;
layout(std430, binding = 1) readonly buffer InputData { float inputData[]; };

uniform int u_xOffset;
uniform int u_zOffset;
uniform int u_mip;

void main()
{
    ivec3 id = ivec3(gl_GlobalInvocationID);
    ivec3 position = ivec3(id.x + u_xOffset, id.y, id.z + u_zOffset);
    if (any(lessThan(position, ivec3(0))) || any(greaterThanEqual(position, imageSize(u_store))))
        return;

    float value = inputData[id.z * DATA_LENGTH + id.y * DATA_WIDTH + id.x];
    if (u_mip != 0)
        value = max(value, imageLoad(u_store, position).r);

    imageStore(u_store, position, vec4(value, 0.0, 0.0, 0.0));
}

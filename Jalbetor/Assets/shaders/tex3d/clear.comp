// Zeroes the 3D store. Grid: one invocation per voxel.

layout(r32f, binding = 0) uniform highp writeonly image3D u_store;

void main()
{
    ivec3 position = ivec3(gl_GlobalInvocationID);
    if (all(lessThan(position, imageSize(u_store))))
        imageStore(u_store, position, vec4(0.0));
}

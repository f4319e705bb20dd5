// Cuts the 3D store (x = lateral, y = depth row, z = slice).
// BSCAN: out[y * u_dataWidth + x] = store(x, y, u_sliceIndex + u_sliceOffset), or with RANGE
//        the maximum over slices u_startIndex..u_endIndex (+ u_sliceOffset).
// CSCAN: out[z * u_dataWidth + x] = store(x, u_sliceIndex, z), or with RANGE the maximum over
//        rows u_startIndex..u_endIndex.
// Grid: BSCAN x, y; CSCAN x, z. Indices outside the store read as 0.

layout(r32f, binding = 0) uniform highp readonly image3D u_store;
layout(std430, binding = 1) writeonly buffer OutputData { float outputData[]; };

uniform int u_dataWidth;
#ifdef BSCAN
uniform int u_sliceOffset;
#endif
#ifdef RANGE
uniform int u_startIndex;
uniform int u_endIndex;
#else
uniform int u_sliceIndex;
#endif

float load(ivec3 position)
{
    if (any(lessThan(position, ivec3(0))) || any(greaterThanEqual(position, imageSize(u_store))))
        return 0.0;
    return imageLoad(u_store, position).r;
}

void main()
{
    int x = int(gl_GlobalInvocationID.x);
    int row = int(gl_GlobalInvocationID.y);
    float value = 0.0;

#ifdef BSCAN
  #ifdef RANGE
    for (int z = u_startIndex; z <= u_endIndex; z++)
        value = max(value, load(ivec3(x, row, z + u_sliceOffset)));
  #else
    value = load(ivec3(x, row, u_sliceIndex + u_sliceOffset));
  #endif
#else
  #ifdef RANGE
    for (int y = u_startIndex; y <= u_endIndex; y++)
        value = max(value, load(ivec3(x, y, row)));
  #else
    value = load(ivec3(x, u_sliceIndex, row));
  #endif
#endif

    outputData[row * u_dataWidth + x] = value;
}

// Iso-surface of the 3D store at u_level by marching tetrahedra: each cell of u_dataSize voxels
// is split into six tetrahedra around its main diagonal, and each tetrahedron that the level
// crosses gives one or two triangles with vertices interpolated on its edges. Vertices (model
// position in a box of u_realSize centred on the origin, store row 0 at the top, and the normal
// from the value gradient, pointing to lower values) go to the vertex buffer; the indirect draw
// command counts them, up to u_maxVertices. Grid: one invocation per cell.

layout(r32f, binding = 0) uniform highp readonly image3D u_volume;
layout(std430, binding = 1) buffer DrawCommand { uint vertexCount; uint instanceCount; uint first; uint baseInstance; };
layout(std430, binding = 2) writeonly buffer VertexData { float vertexData[]; };

uniform float u_level;
uniform vec3 u_dataSize;
uniform vec3 u_realSize;
uniform int u_maxVertices;

const int TETRAHEDRA[24] = int[](0, 1, 3, 7,  0, 3, 2, 7,  0, 2, 6, 7,  0, 6, 4, 7,  0, 4, 5, 7,  0, 5, 1, 7);

ivec3 g_size;
ivec3 g_corner[8];
float g_value[8];

float load(ivec3 p)
{
    return imageLoad(u_volume, clamp(p, ivec3(0), g_size - 1)).r;
}

vec3 toModel(vec3 voxel)
{
    vec3 n = voxel / vec3(max(g_size - 1, ivec3(1)));
    return vec3(n.x - 0.5, 0.5 - n.y, n.z - 0.5) * u_realSize;
}

vec3 normalAt(ivec3 p)
{
    vec3 gradient = vec3(load(p + ivec3(1, 0, 0)) - load(p - ivec3(1, 0, 0)),
                         load(p + ivec3(0, 1, 0)) - load(p - ivec3(0, 1, 0)),
                         load(p + ivec3(0, 0, 1)) - load(p - ivec3(0, 0, 1)));
    vec3 scale = vec3(max(g_size - 1, ivec3(1))) / u_realSize;
    vec3 n = -gradient * vec3(scale.x, -scale.y, scale.z);
    return length(n) > 0.0 ? normalize(n) : vec3(0.0, 0.0, 1.0);
}

// Position (xyz) and normal of the level crossing on the edge between corners a and b.
void edge(int a, int b, out vec3 position, out vec3 normal)
{
    float t = clamp((u_level - g_value[a]) / (g_value[b] - g_value[a]), 0.0, 1.0);
    position = toModel(mix(vec3(g_corner[a]), vec3(g_corner[b]), t));
    normal = normalize(mix(normalAt(g_corner[a]), normalAt(g_corner[b]), t) + vec3(1e-6));
}

void emit(int a0, int b0, int a1, int b1, int a2, int b2)
{
    uint index = atomicAdd(vertexCount, 3u);
    if (index + 3u > uint(u_maxVertices))
    {
        atomicAdd(vertexCount, 0xFFFFFFFDu);
        return;
    }

    int a[3] = int[](a0, a1, a2);
    int b[3] = int[](b0, b1, b2);
    for (int i = 0; i < 3; i++)
    {
        vec3 position;
        vec3 normal;
        edge(a[i], b[i], position, normal);
        int base = (int(index) + i) * 6;
        vertexData[base + 0] = position.x;
        vertexData[base + 1] = position.y;
        vertexData[base + 2] = position.z;
        vertexData[base + 3] = normal.x;
        vertexData[base + 4] = normal.y;
        vertexData[base + 5] = normal.z;
    }
}

void main()
{
    g_size = min(ivec3(u_dataSize), imageSize(u_volume));
    ivec3 cell = ivec3(gl_GlobalInvocationID);
    if (any(greaterThanEqual(cell, g_size - 1)))
        return;

    for (int i = 0; i < 8; i++)
    {
        g_corner[i] = cell + ivec3(i & 1, (i >> 1) & 1, (i >> 2) & 1);
        g_value[i] = load(g_corner[i]);
    }

    for (int t = 0; t < 6; t++)
    {
        int v[4] = int[](TETRAHEDRA[4 * t], TETRAHEDRA[4 * t + 1], TETRAHEDRA[4 * t + 2], TETRAHEDRA[4 * t + 3]);

        int inside[4];
        int outside[4];
        int insideCount = 0;
        int outsideCount = 0;
        for (int i = 0; i < 4; i++)
        {
            if (g_value[v[i]] >= u_level)
                inside[insideCount++] = v[i];
            else
                outside[outsideCount++] = v[i];
        }

        if (insideCount == 1)
            emit(inside[0], outside[0], inside[0], outside[1], inside[0], outside[2]);
        else if (insideCount == 3)
            emit(outside[0], inside[0], outside[0], inside[1], outside[0], inside[2]);
        else if (insideCount == 2)
        {
            emit(inside[0], outside[0], inside[0], outside[1], inside[1], outside[1]);
            emit(inside[0], outside[0], inside[1], outside[1], inside[1], outside[0]);
        }
    }
}

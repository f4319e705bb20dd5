// Scales the inverse transform by 1 / LENGTH. Grid: x = element, y = row (one with SINGLE).

layout(std430, binding = 0) buffer ComplexData { vec2 data[]; };

void main()
{
#ifdef SINGLE
    int row = 0;
#else
    int row = int(gl_GlobalInvocationID.y);
#endif
    data[row * LENGTH + int(gl_GlobalInvocationID.x)] /= float(LENGTH);
}

// First step of the radix-2 FFT: bit-reversal permutation of each LENGTH-point complex row.
// Grid: x = element, y = row (one row with SINGLE).

layout(std430, binding = 0) buffer ComplexData { vec2 data[]; };

void main()
{
    uint i = gl_GlobalInvocationID.x;
#ifdef SINGLE
    uint row = 0u;
#else
    uint row = gl_GlobalInvocationID.y;
#endif
    uint j = bitfieldReverse(i) >> uint(32 - LEADING_BITS);
    if (j > i)
    {
        uint base = row * uint(LENGTH);
        vec2 value = data[base + i];
        data[base + i] = data[base + j];
        data[base + j] = value;
    }
}

// One butterfly pass of the radix-2 FFT per dispatch; one invocation per butterfly.
// FIRST_PASS: pairs of neighbours with twiddle 1. Otherwise pass u_pass (2..log2 LENGTH) with
// span = 2^(u_pass - 1) and twiddle exp(-+ 2 pi i k / (2 span)) (+ with INVERSE).
// Grid: x = butterfly (LENGTH / 2), y = row (one row with SINGLE).

layout(std430, binding = 0) buffer ComplexData { vec2 data[]; };

#ifndef FIRST_PASS
uniform int u_pass;
#endif

const float PI = 3.14159265358979;

void main()
{
    int id = int(gl_GlobalInvocationID.x);
#ifdef SINGLE
    int row = 0;
#else
    int row = int(gl_GlobalInvocationID.y);
#endif
    int base = row * LENGTH;

#ifdef FIRST_PASS
    int i0 = base + 2 * id;
    vec2 a = data[i0];
    vec2 b = data[i0 + 1];
    data[i0] = a + b;
    data[i0 + 1] = a - b;
#else
    int span = 1 << (u_pass - 1);
    int k = id % span;
    int i0 = base + (id / span) * 2 * span + k;
  #ifdef INVERSE
    float angle = PI * float(k) / float(span);
  #else
    float angle = -PI * float(k) / float(span);
  #endif
    vec2 w = vec2(cos(angle), sin(angle));
    vec2 a = data[i0];
    vec2 c = data[i0 + span];
    vec2 b = vec2(c.x * w.x - c.y * w.y, c.x * w.y + c.y * w.x);
    data[i0] = a + b;
    data[i0 + span] = a - b;
#endif
}

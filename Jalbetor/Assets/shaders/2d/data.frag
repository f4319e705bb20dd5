// Colours a data image held in a storage buffer (u_dataWidth x u_dataHeight floats, row-major,
// row 0 at the top): table(clamp(value * u_gain, 0, 1)), table(0) below u_threshold.
// With INTERPOLATE the value is bilinear between the four nearest cells.

precision highp float;

in vec2 v_texCoord;

layout(std430, binding = 0) readonly buffer ImageData { float imageData[]; };

uniform float u_gain;
uniform float u_threshold;
uniform int u_dataWidth;
uniform int u_dataHeight;
uniform sampler2D u_colorTable;

out vec4 fragColor;

float cell(int x, int y)
{
    x = clamp(x, 0, u_dataWidth - 1);
    y = clamp(y, 0, u_dataHeight - 1);
    return imageData[y * u_dataWidth + x];
}

void main()
{
    vec2 position = vec2(v_texCoord.x, 1.0 - v_texCoord.y) * vec2(u_dataWidth, u_dataHeight);

#ifdef INTERPOLATE
    vec2 p = position - 0.5;
    ivec2 c = ivec2(floor(p));
    vec2 f = p - vec2(c);
    float value = mix(mix(cell(c.x, c.y), cell(c.x + 1, c.y), f.x),
                      mix(cell(c.x, c.y + 1), cell(c.x + 1, c.y + 1), f.x), f.y);
#else
    float value = cell(int(position.x), int(position.y));
#endif

    float level = clamp(value * u_gain, 0.0, 1.0);
    if (level < u_threshold)
        level = 0.0;

    fragColor = texture(u_colorTable, vec2(level, 0.5));
}

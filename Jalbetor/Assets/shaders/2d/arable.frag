// Grey-level raster of raw A-scans: DATA_HEIGHT rows of DATA_WIDTH ADC samples (row 0 at the
// top), shown as table(clamp(|sample| / INPUT_LEVEL * u_gain, 0, 1)).
// INTERPOLATE 1 blends neighbouring samples along a row.

precision highp float;

in vec2 v_texCoord;

layout(std430, binding = 0) readonly buffer RawData { float rawData[]; };

uniform float u_gain;
uniform sampler2D u_colorTable;

out vec4 fragColor;

float level(int x, int y)
{
    x = clamp(x, 0, DATA_WIDTH - 1);
    y = clamp(y, 0, DATA_HEIGHT - 1);
    return abs(rawData[y * DATA_WIDTH + x]) / float(INPUT_LEVEL);
}

void main()
{
    vec2 position = vec2(v_texCoord.x, 1.0 - v_texCoord.y) * vec2(DATA_WIDTH, DATA_HEIGHT);
    int y = int(position.y);

#if INTERPOLATE
    float p = position.x - 0.5;
    int x = int(floor(p));
    float value = mix(level(x, y), level(x + 1, y), p - float(x));
#else
    float value = level(int(position.x), y);
#endif

    fragColor = texture(u_colorTable, vec2(clamp(value * u_gain, 0.0, 1.0), 0.5));
}

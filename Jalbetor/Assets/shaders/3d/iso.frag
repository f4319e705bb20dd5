// Iso-surface colour with two-sided diffuse light from the viewer; parts outside the slice
// range u_boundStart..u_boundEnd (model z) are cut away.

precision highp float;

in vec3 v_position;
in vec3 v_normal;

uniform vec4 u_color;
uniform float u_boundStart;
uniform float u_boundEnd;

out vec4 fragColor;

void main()
{
    if (v_position.z < u_boundStart || v_position.z > u_boundEnd)
        discard;

    float light = 0.3 + 0.7 * abs(normalize(v_normal).z);
    fragColor = vec4(u_color.rgb * light, u_color.a);
}

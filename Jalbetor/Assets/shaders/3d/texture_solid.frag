// Texture with a soft light from the viewer, so the cube's faces stay apart.

precision highp float;

in vec2 v_texCoord;
in vec3 v_normal;

uniform sampler2D u_texture;

out vec4 fragColor;

void main()
{
    float light = 0.6 + 0.4 * abs(normalize(v_normal).z);
    vec4 color = texture(u_texture, v_texCoord);
    fragColor = vec4(color.rgb * light, color.a);
}

// Texture times tint; the alpha is kept for blended labels.

precision highp float;

in vec2 v_texCoord;

uniform sampler2D u_texture;
uniform vec4 u_tint;

out vec4 fragColor;

void main()
{
    fragColor = texture(u_texture, v_texCoord) * u_tint;
}

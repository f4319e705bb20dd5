// Textured solid (the orientation cube): passes the texture coordinate (bitmap rows top first,
// so v is flipped) and the normal in view space.

in vec3 a_position;
in vec2 a_texCoord;
in vec3 a_normal;

uniform mat4 u_view;
uniform mat4 u_projection;

out vec2 v_texCoord;
out vec3 v_normal;

void main()
{
    v_texCoord = vec2(a_texCoord.x, 1.0 - a_texCoord.y);
    v_normal = mat3(u_view) * a_normal;
    gl_Position = u_projection * u_view * vec4(a_position, 1.0);
}

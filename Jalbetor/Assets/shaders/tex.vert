// Textured quad. Textures hold bitmap rows top first, so v is flipped: the quad's top edge
// (v = 1 on planes, the camera's top row on y-down quads) shows the first row.

in vec3 a_position;
in vec2 a_texCoord;

uniform mat4 u_view;
uniform mat4 u_projection;

out vec2 v_texCoord;

void main()
{
    v_texCoord = vec2(a_texCoord.x, 1.0 - a_texCoord.y);
    gl_Position = u_projection * u_view * vec4(a_position, 1.0);
}

// Volume box for ray marching: passes the box-local position (0..box size).

in vec3 a_position;
in vec3 a_texCoord;

uniform mat4 u_view;
uniform mat4 u_projection;

out vec3 v_position;

void main()
{
    v_position = a_position;
    gl_Position = u_projection * u_view * vec4(a_position, 1.0);
}

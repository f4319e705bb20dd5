// Iso-surface triangles from the polygonizer: passes the model position and the normal.

in vec3 a_position;
in vec3 a_normal;

uniform mat4 u_view;
uniform mat4 u_projection;

out vec3 v_position;
out vec3 v_normal;

void main()
{
    v_position = a_position;
    v_normal = mat3(u_view) * a_normal;
    gl_Position = u_projection * u_view * vec4(a_position, 1.0);
}

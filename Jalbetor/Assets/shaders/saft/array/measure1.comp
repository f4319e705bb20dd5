// Arrival of the direct wave per sensor spacing: the sample where the energy of the spacing
// mean (summed over one period of the operating frequency around it) is largest.
// One invocation per spacing row.

layout(std430, binding = 0) readonly buffer SpacingData { float spacingData[]; };
layout(std430, binding = 1) writeonly buffer ArrivalData { int arrivalData[]; };

const int HALF_WINDOW = 10;

void main()
{
    int row = int(gl_GlobalInvocationID.x);
    int base = row * VECTOR_LENGTH;

    float energy = 0.0;
    for (int i = 0; i < 2 * HALF_WINDOW + 1; i++)
        energy += spacingData[base + i] * spacingData[base + i];

    float bestEnergy = energy;
    int best = HALF_WINDOW;
    for (int i = HALF_WINDOW + 1; i < VECTOR_LENGTH - HALF_WINDOW; i++)
    {
        float entering = spacingData[base + i + HALF_WINDOW];
        float leaving = spacingData[base + i - HALF_WINDOW - 1];
        energy += entering * entering - leaving * leaving;
        if (energy > bestEnergy)
        {
            bestEnergy = energy;
            best = i;
        }
    }

    arrivalData[row] = best;
}

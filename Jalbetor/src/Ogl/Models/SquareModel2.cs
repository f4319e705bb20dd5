/*
 * Defines a square model centered on the origin: its bounds and its four vertex positions reach
 * half the size each way, and its texture v coordinate runs from 0 at the top to 1 at the bottom.
 */
using Android.Content;
using OpenTK;

namespace Jalbetor.Ogl.Models
{
    public class SquareModel2 : SquareModel
    {
        public SquareModel2() {}

        public SquareModel2(float width, float height) : base(width, height) { }

        /// <summary>
        /// For a size of 2 by 4, the bounds run from (-1,-2) to (1,2).
        /// </summary>
        public override Vector3 Min => -Size * .5f;
        public override Vector3 Max =>  Size * .5f;
        
        /// <summary>
        /// A new array is built on each read.
        /// </summary>
        protected override float[] Vertices => new[]
        {
            //x     y    z    u    v
            -Size.X*0.5f, Size.Y*0.5f, 0f, 0f, 0f,  //top left 
            Size.X*0.5f, Size.Y*0.5f, 0f, 1f, 0f, //top right 
            Size.X*0.5f, -Size.Y*0.5f, 0f, 1f, 1f, //bottom right 
            -Size.X*0.5f, -Size.Y*0.5f, 0f, 0f, 1f, //bottom left 
        };

    }
}

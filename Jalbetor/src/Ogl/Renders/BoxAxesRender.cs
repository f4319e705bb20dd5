/*
 * Draws numeric tick labels along the edges of a box, three per axis at the start, middle and end
 * of X, Y and Z. Init builds nine label objects. UpdateModels rebuilds their texts, sizes and
 * positions along the axis only after SetSizes or Init has marked sizes as changed. Each Draw then
 * calls SortModels, which projects the box corners to the screen and takes their convex hull to
 * find silhouette edges. It moves each axis's labels onto such an edge, hides axes that have none,
 * and orders labels far to near. Labels are drawn as camera-facing planes in 3D or as 2D overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using CoreLibrary;
using Jalbetor.Classes;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using Jalbetor.Utils;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;
using Math = System.Math;
using AppSettings = Jalbetor.Utils.AppSettings;
using MathHelper = Jalbetor.Utils.MathHelper;

namespace Jalbetor.Ogl.Renders
{
    public class BoxAxesRender : RenderObject
    {
        /// <summary>
        /// Label height as a fraction of the largest box extent, and also the lower bound of
        /// _maxLabelSize.
        /// </summary>
        private const float PLANE_SIZE = 0.025f;
        /// <summary>
        /// A middle tick is shown only when its axis extent is more than this fraction of the
        /// largest extent; end ticks ignore it.
        /// </summary>
        private const float VISIBILITY_THRESHOLD = 0.1f;
        /// <summary>
        /// Ticks per axis; Index 0, 1, 2 maps through Index * 0.5 - 0.5 to -0.5, 0 and +0.5 of the
        /// box extent, so the code assumes exactly three.
        /// </summary>
        private const int TICK_COUNT = 3;

        /// <summary>
        /// One label: Dir is the unit axis and DirIndex its component (0 to 2), Index the tick
        /// position, and Offset the position along the axis relative to the box centre; a null Text
        /// means UpdateModels hid it.
        /// </summary>
        private class TextObject
        {
            public TextTexture Texture { get; set; }
            public PlaneModel Model { get; set; }
            public Vector3 Dir { get; set; } = Vector3.Zero;
            public int DirIndex { get; set; } = -1;
            public int Index { get; set; }
            public Vector3 Offset { get; set; } = Vector3.Zero;
            public string Text { get; set; }
            public bool Visible { get; set; } = true;
        }

        private readonly Paint _textPaint;
        private readonly TextureRender _texRender;
        /// <summary>
        /// Holds nine labels after Init; the order changes every Draw because SortModels sorts it
        /// by distance.
        /// </summary>
        private readonly List<TextObject> _models = new List<TextObject>();
        private Vector3 _boxSize = Vector3.One;
        private Vector3 _dataSize = Vector3.One;
        /// <summary>
        /// Dirty flag read by UpdateModels, so measuring and texture updates happen only after a
        /// size change rather than every frame.
        /// </summary>
        private bool _sizeChanged = true;
        /// <summary>
        /// Half the largest label dimension, never below PLANE_SIZE; SortModels pushes labels this
        /// far outward from their edge.
        /// </summary>
        private float _maxLabelSize = PLANE_SIZE;

        public BoxAxesRender(Context context) : this(context, Vector3.One, Vector3.One) { }

        public BoxAxesRender(Context context, Vector3 dataSize, Vector3 modelSize) : base(context)
        {
            _texRender = new TextureRender(Context);
            _textPaint = TextTexture.CreatePaint(30, false);
            // Only records the sizes; GL resources are created later in Init.
            SetSizes(dataSize, modelSize);
        }

        /// <summary>
        /// When true, labels are projected and drawn flat with the orthographic camera instead of
        /// as 3D billboards.
        /// </summary>
        public bool LabelsOnScreen { get; set; }

        /// <summary>
        /// Can be called again: it disposes the existing labels before creating nine new ones with
        /// empty text, then forces a rebuild.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _texRender.Init();
            foreach (TextObject model in _models)
            {
                model.Texture?.Dispose();
                model.Model?.Dispose();
            }
            _models.Clear();
            for (int i = 0; i < TICK_COUNT; i++)
            {
                _models.Add(new TextObject { Index = i, Dir = Vector3.UnitX, DirIndex = 0, Texture = TextTexture.CreateFromText("", _textPaint, TextureWrapMode.Repeat, TextureMinFilter.Nearest, TextureMagFilter.Linear), Model = new PlaneModel { LookToCamera = true } });
            }
            for (int i = 0; i < TICK_COUNT; i++)
            {
                _models.Add(new TextObject { Index = i, Dir = Vector3.UnitY, DirIndex = 1, Texture = TextTexture.CreateFromText("", _textPaint, TextureWrapMode.Repeat, TextureMinFilter.Nearest, TextureMagFilter.Linear), Model = new PlaneModel { LookToCamera = true } });
            }
            for (int i = 0; i < TICK_COUNT; i++)
            {
                _models.Add(new TextObject { Index = i, Dir = Vector3.UnitZ, DirIndex = 2, Texture = TextTexture.CreateFromText("", _textPaint, TextureWrapMode.Repeat, TextureMinFilter.Nearest, TextureMagFilter.Linear), Model = new PlaneModel { LookToCamera = true } });
            }
            _sizeChanged = true;
            UpdateModels();
        }

        public override void Dispose()
        {
            _texRender?.Dispose();
            foreach (TextObject model in _models)
            {
                model.Texture?.Dispose();
                model.Model?.Dispose();
            }
        }

        public void SetSizes(Vector3 dataSize, Vector3 boxSize)
        {
            _dataSize = dataSize;
            _boxSize = boxSize;
            _sizeChanged = true;
        }

        public void Draw(PerspectiveCamera camera3D, OrthographicCamera camera2D)
        {
            // Runs first so a SetSizes since the last frame takes effect before labels are placed.
            UpdateModels();
            GL.Disable(EnableCap.CullFace);
            // Must follow UpdateModels: it overwrites each labelled model matrix and needs the
            // current texts and _maxLabelSize.
            SortModels(camera3D);
            foreach (TextObject model in _models)
            {
                if (!model.Visible || string.IsNullOrEmpty(model.Text))
                {
                    continue;
                }
                if (LabelsOnScreen)
                {
                    // Text on 2d
                    Vector3 coord = camera3D.WorldToScreenCoordinates(model.Model.ModelMatrix) - Vector3.One * 0.5f;
                    // Replaces the 3D placement SortModels just set with a screen placement,
                    // scaled by 1/Aspect on X; SortModels rebuilds the 3D matrix next frame, so
                    // this does not compound.
                    model.Model.ModelMatrix = Matrix4.Scale(1f / camera3D.Aspect, 1f, 1f) * Matrix4.CreateTranslation(coord);
                    _texRender.DrawAsPlain(model.Texture, model.Model, camera2D);
                }
                else
                {
                    // Text on 3d
                    _texRender.Draw(model.Texture, model.Model, camera3D);
                }
            }
        }

        /// <summary>
        /// Example: dataSize.X = 101 gives pixel coordinates 1, 51 and 101 for the three X ticks,
        /// and boxSize (2, 1, 0.1) gives sum 2 and Z visibility 0.05, so the middle Z tick is
        /// dropped.
        /// </summary>
        protected void UpdateModels()
        {
            if (!_sizeChanged)
            {
                return;
            }
            MeasureUnit unit = AppSettings.Unit;
            BscanConfig config = MainApplication.CurrentConfig;
            // Despite its name, this is the largest box extent, used to scale labels and judge
            // axis visibility.
            float sum = Math.Max(Math.Max(_boxSize.X, _boxSize.Y), _boxSize.Z);
            float p = PLANE_SIZE * sum;
            _maxLabelSize = PLANE_SIZE;
            foreach (TextObject model in _models)
            {
                // Offset is along the label's own axis only, from -half to +half of that axis
                // extent.
                model.Offset = Vector3.Multiply(model.Dir, _boxSize) * (model.Index * 0.5f - 0.5f);
                // Maps Index 0, 1, 2 to pixel 1, the midpoint and dataSize.
                Vector3 coord = (_dataSize - Vector3.One) * model.Index * 0.5f + Vector3.One;
                // Y and Z are swapped going into PxToMm and swapped back after truncating to whole
                // units, so DirIndex indexes the original axes.
                Vector3 value3 = config.PxToMm(new Vector3(coord.X, coord.Z, coord.Y));
                value3 = new Vector3((int)value3.X, (int)value3.Z, (int)value3.Y);
                float value = MathHelper.VectorComponentByIndex(value3, model.DirIndex);

                float visibility = MathHelper.VectorComponentByIndex(_boxSize, model.DirIndex) / sum;
                // An axis with zero extent gets no labels at all; otherwise end ticks always show
                // and the middle one needs the threshold.
                if (visibility > 0 && (visibility > VISIBILITY_THRESHOLD || model.Index <= 0 || model.Index >= 2))
                {
                    model.Text = MathHelper.FormatMeasureValueAuto(value, unit);
                    model.Texture.UpdateFromText(model.Text);
                    // The plane is p high and as wide as the text texture's aspect ratio allows.
                    model.Model.SetSize(p * model.Texture.Width / model.Texture.Height, p);
                    model.Model.ModelMatrix = Matrix4.CreateTranslation(model.Offset);
                    float size = Math.Max(model.Model.Size.X, model.Model.Size.Y);
                    if (size > _maxLabelSize)
                    {
                        _maxLabelSize = size;
                    }
                }
                else
                {
                    // A null text makes Draw and SortModels skip the label; the identity matrix
                    // keeps the distance sort well defined.
                    model.Text = null;
                    model.Model.ModelMatrix = Matrix4.Identity;
                }
            }
            _maxLabelSize = Math.Max(_maxLabelSize / 2, PLANE_SIZE);
            _sizeChanged = false;
        }

        #region Sort transparent polygon
        /// <summary>
        /// Screen projections of the corners, reused each frame to avoid allocation.
        /// </summary>
        private readonly Vector3[] _squarePoints2D = new Vector3[4];
        /// <summary>
        /// Corners of a flat unit square at z = 0, used when the data has a single Z layer.
        /// </summary>
        private readonly Vector3[] _squarePoints3D = {
            new Vector3(-0.5f, -0.5f, 0),
            new Vector3(0.5f, -0.5f, 0),
            new Vector3(0.5f, 0.5f, 0),
            new Vector3(-0.5f, 0.5f, 0)
        };
        /// <summary>
        /// Maps each pair of adjacent square corners to the axis their shared edge runs along, such
        /// as corners 0 and 1 both at y = -0.5 giving X.
        /// </summary>
        private readonly Dictionary<(int, int), Vector3> _squareDirs = new Dictionary<(int, int), Vector3>
        {
            {(0, 1), Vector3.UnitX},
            {(0, 3), Vector3.UnitY},
            {(1, 0), Vector3.UnitX},
            {(1, 2), Vector3.UnitY},
            {(2, 3), Vector3.UnitX},
            {(2, 1), Vector3.UnitY},
            {(3, 2), Vector3.UnitX},
            {(3, 0), Vector3.UnitY},
        };

        private readonly Vector3[] _boxPoints2D = new Vector3[8];
        /// <summary>
        /// Unit cube corners, scaled by _boxSize when projected.
        /// </summary>
        private readonly Vector3[] _boxPoints3D = {
            new Vector3(-0.5f, -0.5f, -0.5f),
            new Vector3(-0.5f, -0.5f, 0.5f),
            new Vector3(0.5f, -0.5f, 0.5f),
            new Vector3(0.5f, -0.5f, -0.5f),
            new Vector3(-0.5f, 0.5f, -0.5f),
            new Vector3(-0.5f, 0.5f, 0.5f),
            new Vector3(0.5f, 0.5f, 0.5f),
            new Vector3(0.5f, 0.5f, -0.5f),
        };
        /// <summary>
        /// Every cube edge in both directions, mapped to the axis it runs along.
        /// </summary>
        private readonly Dictionary<(int, int), Vector3> _boxDirs = new Dictionary<(int, int), Vector3>
        {
            {(0, 1), Vector3.UnitZ},
            {(0, 3), Vector3.UnitX},
            {(0, 4), Vector3.UnitY},
            {(1, 0), Vector3.UnitZ},
            {(1, 2), Vector3.UnitX},
            {(1, 5), Vector3.UnitY},
            {(2, 3), Vector3.UnitZ},
            {(2, 1), Vector3.UnitX},
            {(2, 6), Vector3.UnitY},
            {(3, 2), Vector3.UnitZ},
            {(3, 0), Vector3.UnitX},
            {(3, 7), Vector3.UnitY},
            {(4, 5), Vector3.UnitZ},
            {(4, 7), Vector3.UnitX},
            {(4, 0), Vector3.UnitY},
            {(5, 4), Vector3.UnitZ},
            {(5, 6), Vector3.UnitX},
            {(5, 1), Vector3.UnitY},
            {(6, 7), Vector3.UnitZ},
            {(6, 5), Vector3.UnitX},
            {(6, 2), Vector3.UnitY},
            {(7, 6), Vector3.UnitZ},
            {(7, 4), Vector3.UnitX},
            {(7, 3), Vector3.UnitY},
        };
        /// <summary>
        /// Hull corner indices in hull order, refilled by ConvexHull.GenerateIndices.
        /// </summary>
        private List<int> _convexIndices = new List<int>();

        /// <summary>
        /// For each axis, twice the unit position of the silhouette edge chosen for it; zero means
        /// no edge and hides that axis.
        /// </summary>
        private readonly Dictionary<Vector3, Vector3> _axisOffsets = new Dictionary<Vector3, Vector3>
        {
            {Vector3.UnitX, Vector3.Zero},
            {Vector3.UnitY, Vector3.Zero},
            {Vector3.UnitZ, Vector3.Zero}
        };

        private void SortModels(Camera camera)
        {
            int pointCount = 4;
            Vector3[] points2D = _squarePoints2D, points3D = _squarePoints3D;
            Dictionary<(int, int), Vector3> dirs = _squareDirs;
            // Data deeper than one layer is treated as a full box, otherwise as a flat square.
            if (_dataSize.Z > 1)
            {
                pointCount = 8;
                points2D = _boxPoints2D;
                points3D = _boxPoints3D;
                dirs = _boxDirs;
            }
            // Reset each frame so an axis that has left the silhouette loses its old edge.
            _axisOffsets[Vector3.UnitX] = Vector3.Zero;
            _axisOffsets[Vector3.UnitY] = Vector3.Zero;
            _axisOffsets[Vector3.UnitZ] = Vector3.Zero;
            for (int i = 0; i < pointCount; i++)
            {
                points2D[i] = camera.WorldToScreenCoordinates(Matrix4.CreateTranslation(Vector3.Multiply(points3D[i], _boxSize)));
            }
            ConvexHull.GenerateIndices(points2D, ref _convexIndices);
            // Relies on consecutive hull points being corners joined by a box edge, the only pairs
            // these dictionaries hold.
            Vector3 axis1 = dirs[(_convexIndices[0], _convexIndices[1])];
            Vector3 axis2 = dirs[(_convexIndices[1], _convexIndices[2])];
            // Summing two corners gives twice the edge midpoint, such as (-0.5,-0.5,0) +
            // (0.5,-0.5,0) = (0,-1,0) for the bottom X edge.
            Vector3 offset1 = points3D[_convexIndices[0]] + points3D[_convexIndices[1]];
            Vector3 offset2 = points3D[_convexIndices[1]] + points3D[_convexIndices[2]];
            _axisOffsets[axis1] = offset1;
            _axisOffsets[axis2] = offset2;
            // A six-point hull means three faces are seen, so a third silhouette edge is available
            // for the remaining axis.
            if (_convexIndices.Count == 6)
            {
                Vector3 axis3 = dirs[(_convexIndices[2], _convexIndices[3])];
                Vector3 offset3 = points3D[_convexIndices[2]] + points3D[_convexIndices[3]];
                _axisOffsets[axis3] = offset3;
            }
            foreach (TextObject model in _models)
            {
                if (string.IsNullOrEmpty(model.Text))
                {
                    continue;
                }
                Vector3 axisOffset = _axisOffsets[model.Dir];
                model.Visible = axisOffset.Length > 0f;
                // The along-axis Offset is kept because an edge's doubled midpoint has zero on its
                // own axis; the half-box term reaches the edge and the _maxLabelSize term pushes
                // the label clear of it.
                model.Model.ModelMatrix = Matrix4.CreateTranslation(model.Offset + Vector3.Multiply(axisOffset, _boxSize) * 0.5f + axisOffset * _maxLabelSize);
            }
            // Sorts farthest first by eye-space distance so nearer transparent labels are blended
            // over farther ones.
            _models.Sort((t1, t2) =>
            {
                float d1 = camera.WorldToEyeCoordinates(t1.Model.ModelMatrix).Length;
                float d2 = camera.WorldToEyeCoordinates(t2.Model.ModelMatrix).Length;
                return d2.CompareTo(d1);
            });
        }

        private static class ConvexHull
        {
            /// <summary>
            /// Generate convex hull indices
            /// </summary>
            public static void GenerateIndices(Vector3[] points, ref List<int> indices)
            {
                List<Vector3> list = points.OrderBy(p => p.Y).ToList();
                // list[0] here is still the lowest-Y point, because ToList runs before list is
                // reassigned; points are then ordered by angle around it.
                list = list.OrderBy(p => Math.Atan2(p.Y - list[0].Y, p.X - list[0].X)).ToList();

                List<Vector3> chPoints = new List<Vector3>();
                // Each GrahamScan call either consumes one point or pops one hull point, so the
                // loop ends once every point has been pushed.
                while (list.Count > 0)
                {
                    GrahamScan(ref list, ref chPoints);
                }

                indices.Clear();
                int count = points.Length;
                foreach (Vector3 point in chPoints)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Hull points map back to their first exactly equal input point.
                        if (point == points[i])
                        {
                            indices.Add(i);
                            break;
                        }
                    }
                }
            }

            // Graham Scan
            private static void GrahamScan(ref List<Vector3> points, ref List<Vector3> chPoints)
            {
                if (points.Count <= 0)
                {
                    return;
                }
                Vector3 p1 = points[0];
                // The first two points are pushed without a turn test.
                if (chPoints.Count <= 1)
                {
                    chPoints.Add(p1);
                    points.RemoveAt(0);
                    return;
                }
                Vector3 origin = chPoints[chPoints.Count - 1];
                Vector3 edge1 = chPoints[chPoints.Count - 2];
                Vector3 edge2 = p1 - origin;
                Vector3 edge3 = origin - edge1;
                // A negative Z cross component marks a turn against the angular sort, so the last
                // hull point is popped and p1 is tested again on the next call; collinear points
                // are kept.
                if (Vector3.Cross(edge3, edge2).Z < 0)
                {
                    chPoints.RemoveAt(chPoints.Count - 1);
                    return;
                }

                chPoints.Add(p1);
                points.RemoveAt(0);
            }

        }
        #endregion
    }
}

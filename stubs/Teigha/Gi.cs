// Stand-in for the ODA SDK (Teigha.Core): drawables and the geometry simplifier that breaks what
// they draw into polylines and polygons.
using System;

namespace Teigha.Core
{
    public class OdGiDrawable : OdRxObject
    {
        public virtual void worldDraw(OdGiWorldDraw wd)
        {
        }
    }

    /// <summary>
    /// What a drawable draws into: the destination geometry, and draw for nested drawables.
    /// </summary>
    public class OdGiWorldDraw
    {
        private OdGiGeometrySimplifier m_geometry;

        public OdGiWorldDraw(OdGiGeometrySimplifier geometry)
        {
            m_geometry = geometry;
        }

        public OdGiGeometrySimplifier geometry()
        {
            return m_geometry;
        }

        public virtual void draw(OdGiDrawable drawable)
        {
            drawable.worldDraw(this);
        }
    }

    public enum OdGiArcType
    {
        kOdGiArcSimple
    }

    public class OdGiTextStyle
    {
        private double m_textSize;

        public OdGiTextStyle(double textSize)
        {
            m_textSize = textSize;
        }

        public double textSize()
        {
            return m_textSize;
        }
    }

    public class OdGiPolyline
    {
        private OdGePoint3d[] m_points;
        private bool m_closed;

        public OdGiPolyline(OdGePoint3d[] points, bool closed)
        {
            m_points = points;
            m_closed = closed;
        }

        public OdGePoint3d[] points()
        {
            return m_points;
        }

        public bool isClosed()
        {
            return m_closed;
        }
    }

    /// <summary>
    /// Faces: per face a vertex count, then that many indexes into Vertices.
    /// </summary>
    public class ShellData
    {
        public OdGePoint3d[] Vertices { get; set; }
        public int[] Faces { get; set; }
    }

    public class MeshData
    {
    }

    public class OdGiRasterImage
    {
    }

    public class OdGiMetafile
    {
    }

    /// <summary>
    /// Breaks curves into polylines for polylineOut and text into a shell whose faces reach
    /// polygonOut. Shapes, xlines, rays, NURBS, elliptical arcs, meshes, images and metafiles
    /// produce nothing.
    /// </summary>
    public class OdGiGeometrySimplifier
    {
        // Segments of a polyline that stands for a full circle.
        private const int kCircleSegments = 32;

        public virtual void polylineOut(OdGePoint3d[] vertexList)
        {
        }

        public virtual void polygonOut(OdGePoint3d[] vertexList, OdGeVector3d pNormal)
        {
        }

        public virtual void polylineProc(OdGePoint3d[] vertexList,
                                         OdGeVector3d pNormal, OdGeVector3d pExtrusion, IntPtr baseSubEntMarker)
        {
            polylineOut(vertexList);
        }

        public virtual void plineProc(OdGiPolyline lwBuf, OdGeMatrix3d pXform,
                                      uint fromIndex, uint numSegs)
        {
            // pXform, fromIndex and numSegs are ignored and the whole polyline is always sent,
            // whereas the SDK applies the transform and can draw a run of segments starting at
            // fromIndex.
            OdGePoint3d[] points = lwBuf.points();
            if (lwBuf.isClosed() && points.Length > 0)
            {
                points = [.. points, points[0]];
            }
            polylineOut(points);
        }

        public virtual void polygonProc(OdGePoint3d[] vertexList,
                                        OdGeVector3d pNormal, OdGeVector3d pExtrusion)
        {
            polygonOut(vertexList, pNormal);
        }

        public virtual void circleProc(OdGePoint3d center, double radius,
                                       OdGeVector3d normal, OdGeVector3d pExtrusion)
        {
            arcOut(center, radius, normal, normal.perpVector(), 2 * Math.PI);
        }

        public virtual void circleProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint, OdGePoint3d thirdPoint,
                                       OdGeVector3d pExtrusion)
        {
            OdGeCircArc3d circle = new OdGeCircArc3d(firstPoint, secondPoint, thirdPoint);
            arcOut(circle.center(), circle.radius(), circle.normal(), circle.normal().perpVector(), 2 * Math.PI);
        }

        public virtual void circularArcProc(OdGePoint3d center, double radius, OdGeVector3d normal,
                                            OdGeVector3d startVector, double sweepAngle, OdGiArcType arcType,
                                            OdGeVector3d pExtrusion)
        {
            arcOut(center, radius, normal, startVector, sweepAngle);
        }

        public virtual void circularArcProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint,
                                            OdGePoint3d thirdPoint, OdGiArcType arcType, OdGeVector3d pExtrusion)
        {
            // The circle's normal follows the turn from the first point through the second to the
            // third, so the arc runs counter-clockwise about it.
            OdGeCircArc3d circle = new OdGeCircArc3d(firstPoint, secondPoint, thirdPoint);
            OdGeVector3d start = (firstPoint - circle.center()).normal();
            OdGeVector3d end = thirdPoint - circle.center();
            double sweep = Math.Atan2(end.dotProduct(circle.normal().crossProduct(start)), end.dotProduct(start));
            arcOut(circle.center(), circle.radius(), circle.normal(), start, sweep < 0 ? sweep + 2 * Math.PI : sweep);
        }

        public virtual void meshProc(MeshData mesh)
        {
        }

        public virtual void shellProc(ShellData shell)
        {
            // Every face count is taken as a plain vertex count. The SDK's face lists mark holes
            // with negative counts, which this loop does not handle.
            for (int i = 0; i < shell.Faces.Length; i += shell.Faces[i] + 1)
            {
                OdGePoint3d[] points = new OdGePoint3d[shell.Faces[i]];
                for (int j = 0; j < points.Length; j++)
                {
                    points[j] = shell.Vertices[shell.Faces[i + 1 + j]];
                }
                polygonOut(points, null);
            }
        }

        /// <summary>
        /// The text's box: one height high and one height wide per character.
        /// </summary>
        public virtual void textProc(OdGePoint3d position, OdGeVector3d direction,
                                     OdGeVector3d upVector, string msg, bool raw, OdGiTextStyle pTextStyle,
                                     OdGeVector3d pExtrusion)
        {
            double height = pTextStyle.textSize();
            OdGeVector3d along = direction.normal() * (height * msg.Length);
            OdGeVector3d up = upVector.normal() * height;
            shellProc(new ShellData
            {
                Vertices = [position, position + along, position + along + up, position + up],
                Faces = [4, 0, 1, 2, 3]
            });
        }

        public virtual void shapeProc(OdGePoint3d position, OdGeVector3d direction, OdGeVector3d upVector,
                                      int shapeNumber, OdGiTextStyle pTextStyle, OdGeVector3d pExtrusion)
        {
        }

        public virtual void xlineProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint)
        {
        }

        public virtual void rayProc(OdGePoint3d basePoint, OdGePoint3d throughPoint)
        {
        }

        public virtual void nurbsProc(OdGeNurbCurve3d nurbs)
        {
        }

        public virtual void ellipArcProc(OdGeEllipArc3d ellipArc, OdGePoint3d[] endPointsOverrides,
                                         OdGiArcType arcType, OdGeVector3d pExtrusion)
        {
        }

        public virtual void rasterImageProc(OdGePoint3d origin, OdGeVector3d u, OdGeVector3d v,
                                            OdGiRasterImage pImg, OdGePoint2d[] uvBoundary, bool transparency,
                                            double brightness, double contrast, double fade)
        {
        }

        public virtual void metafileProc(OdGePoint3d origin, OdGeVector3d u, OdGeVector3d v,
                                         OdGiMetafile pMetafile, bool dcAligned, bool allowClipping)
        {
        }

        private void arcOut(OdGePoint3d center, double radius, OdGeVector3d normal,
                            OdGeVector3d startVector, double sweepAngle)
        {
            OdGeVector3d u = startVector.normal();
            OdGeVector3d v = normal.normal().crossProduct(u);
            // The count is fixed at 32 segments per full turn, so a sweep of π gives 16 and a zero
            // sweep still gives 1 (two equal points). The SDK's simplifier instead picks the count
            // from the deviation set for the view.
            int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepAngle) / (2 * Math.PI) * kCircleSegments));
            OdGePoint3d[] points = new OdGePoint3d[count + 1];
            for (int i = 0; i <= count; i++)
            {
                double angle = sweepAngle * i / count;
                points[i] = center + (u * Math.Cos(angle) + v * Math.Sin(angle)) * radius;
            }
            polylineOut(points);
        }
    }
}

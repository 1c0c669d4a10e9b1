/*
 * Takes the primitives the Teigha geometry conveyor produces while a view is drawn and sends
 * polylines, polygon vertices and shell face indexes to an IP2dExport. Most higher-level
 * primitives are let through to the base OdGiGeometrySimplifier only when DumpLevel is
 * Maximal_Simplification, and are silently dropped under Minimal_Simplification. The base
 * simplifier reduces what it receives to the polylineOut and polygonOut calls that this class
 * turns into export calls. Three-point circles, shells, meshes, rays, xlines, NURBS, elliptical
 * arcs, raster images and metafiles reach the base whatever the level is.
 */
using System;
using Teigha.Core;
using Teigha.TD;

namespace OdaReader
{
    internal class OdGiConveyorGeometryDumper : OdGiGeometrySimplifier
    {
        /// <summary>
        /// Sole destination of exported geometry; it is set once by the constructor and used
        /// without a null check, so a null exporter fails on the first polyline, polygon or shell.
        /// </summary>
        private IP2dExport m_export;
        private Simplification m_dumpLevel;
        /// <summary>
        /// Maximal passes the guarded primitives on to the base for reduction; Minimal discards
        /// them before any export happens.
        /// </summary>
        public enum Simplification
        {
            Maximal_Simplification,
            Minimal_Simplification
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="export">Exporter that receives the geometry</param>
        public OdGiConveyorGeometryDumper(IP2dExport export)
        {
            m_export = export;
            // Full reduction is the default until DumpLevel is changed.
            m_dumpLevel = Simplification.Maximal_Simplification;
        }

        /// <summary>
        /// Give the level of simplification for the geometry
        /// </summary>
        public Simplification DumpLevel
        {
            get { return m_dumpLevel; }
            set { m_dumpLevel = value; }
        }
        ///////////////////////////////////////////////////////////////////////////

        #region... overridden calls

        public override void plineProc(OdGiPolyline lwBuf, OdGeMatrix3d pXform,
                                      uint fromIndex, uint numSegs)
        {
            // Under Minimal the lightweight polyline is dropped entirely, so none of its segments
            // reach polylineOut.
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.plineProc(lwBuf, pXform, fromIndex, numSegs);
            }
        }
        /// <summary>
        /// Polyline points are suppressed for mesh exports, which then receive only polygon
        /// vertices and shell face indexes.
        /// </summary>
        public override void polylineOut(OdGePoint3d[] vertexList)
        {
            if (m_export.GetExportType() != P2dExportType.Mesh)
                m_export.ExportPoint(vertexList);
        }
        /// <summary>
        /// Polygon vertices are exported for every export type; the normal is ignored.
        /// </summary>
        public override void polygonOut(OdGePoint3d[] vertexList, OdGeVector3d pNormal)
        {
            m_export.ExportVertexs(vertexList);
        }
        public override void polylineProc(OdGePoint3d[] vertexList,
                                         OdGeVector3d pNormal, OdGeVector3d pExtrusion, IntPtr baseSubEntMarker)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.polylineProc(vertexList, pNormal, pExtrusion, baseSubEntMarker);
            }
        }
        public override void polygonProc(OdGePoint3d[] vertexList,
                                        OdGeVector3d pNormal, OdGeVector3d pExtrusion)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.polygonProc(vertexList, pNormal, pExtrusion);
            }
        }
        public override void circleProc(OdGePoint3d center, double radius,
                                       OdGeVector3d normal, OdGeVector3d pExtrusion)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.circleProc(center, radius, normal, pExtrusion);
            }
        }
        /// <summary>
        /// Three points are turned into centre, radius and normal by fitting an arc through them.
        /// </summary>
        public override void circleProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint, OdGePoint3d thirdPoint,
                                       OdGeVector3d pExtrusion)
        {
            OdGeCircArc3d cent = new OdGeCircArc3d(firstPoint, secondPoint, thirdPoint);
            // This calls the base directly, not the other circleProc overload, so the dump-level
            // check is skipped and three-point circles are reduced even under Minimal.
            base.circleProc(cent.center(), cent.radius(), cent.normal(), pExtrusion);
        }
        public override void circularArcProc(OdGePoint3d center, double radius, OdGeVector3d normal,
                                            OdGeVector3d startVector, double sweepAngle, OdGiArcType arcType,
                                            OdGeVector3d pExtrusion)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.circularArcProc(center, radius, normal, startVector, sweepAngle, arcType, pExtrusion);
            }
        }
        public override void circularArcProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint,
                                            OdGePoint3d thirdPoint, OdGiArcType arcType, OdGeVector3d pExtrusion)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.circularArcProc(firstPoint, secondPoint, thirdPoint, arcType, pExtrusion);
            }
        }
        public override void meshProc(MeshData mesh)
        {
            base.meshProc(mesh);
        }
        public override void shellProc(ShellData shell)
        {
            // Face indexes go to the exporter before the base call, so they arrive ahead of any
            // polygons the base produces from this shell.
            m_export.ExportIndexes(shell.Faces);

            base.shellProc(shell);
        }
        public override void textProc(OdGePoint3d position, OdGeVector3d direction,
                                     OdGeVector3d upVector, string msg, bool raw, OdGiTextStyle pTextStyle,
                                     OdGeVector3d pExtrusion)
        {

            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.textProc(position, direction, upVector, msg, raw, pTextStyle, pExtrusion);
            }

        }
        public override void shapeProc(OdGePoint3d position, OdGeVector3d direction, OdGeVector3d upVector,
                                      int shapeNumber, OdGiTextStyle pTextStyle, OdGeVector3d pExtrusion)
        {
            if (m_dumpLevel == Simplification.Maximal_Simplification)
            {
                base.shapeProc(position, direction, upVector, shapeNumber, pTextStyle, pExtrusion);
            }
        }
        public override void xlineProc(OdGePoint3d firstPoint, OdGePoint3d secondPoint)
        {
            base.xlineProc(firstPoint, secondPoint);
        }
        public override void rayProc(OdGePoint3d basePoint, OdGePoint3d throughPoint)
        {
            base.rayProc(basePoint, throughPoint);
        }
        public override void nurbsProc(OdGeNurbCurve3d nurbs)
        {
            base.nurbsProc(nurbs);
        }
        /// <summary>
        /// Converts radians to a degree string with a "d" suffix, for example Math.PI / 2 gives
        /// "90d"; ToString follows the current culture's number format.
        /// </summary>
        private string toDegreeString(double val)
        {
            return (val * 180.0 / Math.PI).ToString() + "d";
        }
        public override void ellipArcProc(OdGeEllipArc3d ellipArc, OdGePoint3d[] endPointsOverrides,
                                         OdGiArcType arcType, OdGeVector3d pExtrusion)
        {
            base.ellipArcProc(ellipArc, endPointsOverrides, arcType, pExtrusion);
        }
        public override void rasterImageProc(OdGePoint3d origin, OdGeVector3d u, OdGeVector3d v,
                                            OdGiRasterImage pImg, OdGePoint2d[] uvBoundary, bool transparency,
                                            double brightness, double contrast, double fade)
        {
            base.rasterImageProc(origin, u, v, pImg, uvBoundary, transparency, brightness, contrast, fade);
        }
        public override void metafileProc(OdGePoint3d origin, OdGeVector3d u, OdGeVector3d v,
                                         OdGiMetafile pMetafile, bool dcAligned, bool allowClipping)
        {
            base.metafileProc(origin, u, v, pMetafile, dcAligned, allowClipping);
        }
        #endregion
    }
}

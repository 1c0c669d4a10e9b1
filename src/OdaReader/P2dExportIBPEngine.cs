/*
 * Declares the export category enum and the exporter interface that the geometry dumper writes
 * polylines, vertices and face indexes into.
 */
using Teigha.Core;
using Teigha.TD;
using Google.Protobuf;

namespace OdaReader
{
    public enum P2dExportType
    {
        None = -1,
        Line,
        Mesh,
        Block,
        BlockReference
    }

    public interface IP2dExport
    {
        void PushIndent();
        void PopIndent();
        int CurrIndent();

        /// <summary>
        /// The dumper compares this with Mesh to decide whether polyline points are sent.
        /// </summary>
        P2dExportType GetExportType();
        void EndExport();
        void ExportColor(uint color);
        void ExportColorIndex(uint colorIndex);
        void ExportBlockId(string blockId);
        void ExportLayer(OdDbDatabase pDb);
        void ExportLayerId(string layerId);
        void ExportPoint(OdGePoint3d[] vertexList);
        void StartExportLine(string id);
        void EndExportLine();
        void StartExportMesh(string sHandle);
        void EndExportMesh();
        void EndExportBlock();
        void StartExportOther(string sHandle);
        void EndExportOther(string sHandle);
        void ExportVertexs(params OdGePoint3d[] points);
        /// <summary>
        /// Receives the shell face list unchanged from the dumper.
        /// </summary>
        void ExportIndexes(params int[] faces);

        bool StartDraw(OdGiDrawable drawable);
        void EndDraw(OdGiDrawable drawable);
    }
}

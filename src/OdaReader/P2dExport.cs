/*
 * Turns drawables reported by a Teigha drawing traversal into protobuf Packet2d files in a
 * "packet" folder under the work path. The constructor wipes and recreates that folder, and
 * ExportLayer writes the layer table on its own to geometry.p2d. StartDraw and EndDraw bracket
 * each drawable: StartDraw opens a P2dExportObject, the Export* setters fill it, and an End*
 * method turns it into a line, mesh or block entry of one shared packet. StartDraw saves the
 * enclosing object on a stack and EndDraw restores it, so the outer object is current again after
 * its nested drawables. EndExport writes the collected packet to geometry_1.p2d.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Teigha.TD;
using Teigha.Core;

namespace OdaReader
{
    class P2dExport : IP2dExport
    {
        /// <summary>
        /// Moves in steps of two through PushIndent and PopIndent; within this class only
        /// CurrIndent reads it.
        /// </summary>
        private int m_indentLevel;
        private string m_rootPath;
        private string m_packetPath;
        /// <summary>
        /// Names the geometry file that EndExport writes and is the count stored in the layer file;
        /// only the constructor sets it, to 1.
        /// </summary>
        private uint m_packetIndex;
        /// <summary>
        /// Created lazily by the first EndExportLine or EndExportMesh; EndExportBlock never creates
        /// it, and EndExport writes nothing while it is null.
        /// </summary>
        private Packet2d m_packet;
        /// <summary>
        /// The object the Export* setters fill; each Start* call replaces it, and every setter
        /// returns without effect while it is null.
        /// </summary>
        P2dExportObject m_curObject;
        // The objects of the drawables that enclose the current one, so that each is current again
        // once its nested drawables end.
        private Stack<P2dExportObject> m_outerObjects = new Stack<P2dExportObject>();
        public P2dExport(string workPath)
        {
            m_rootPath = workPath;
            if (!Directory.Exists(m_rootPath)) Directory.CreateDirectory(m_rootPath);

            m_packetPath = Path.Combine(workPath, "packet");
            // The recursive delete ensures that files from an earlier run never sit beside the new
            // packets.
            if (Directory.Exists(m_packetPath)) Directory.Delete(m_packetPath, true);

            Directory.CreateDirectory(m_packetPath);
            m_packetIndex = 1;

            m_indentLevel = 0;
        }

        public void ExportLayer(OdDbDatabase pDb)
        {
            Packet2d layerPacket = new Packet2d();

            OdDbLayerTable pLayerTable = pDb.getLayerTableId().openObject() as OdDbLayerTable;
            // Create new layer table Iterator
            OdDbSymbolTableIterator pIter = pLayerTable.newIterator();
            // Start the creation of the new layerTable iterator and iterate over all layers
            // inside the layer table
            pIter.start();
            while (!pIter.done())
            {
                OdDbLayerTableRecord pLayerTableRecord = (OdDbLayerTableRecord)pIter.getRecordId().safeOpenObject();
                // Each layer record becomes one Layer entry keyed by its handle string, carrying
                // both the true color and the color index.
                var layerItem = new Layer()
                {
                    Id = pLayerTableRecord.objectId().getHandle().ascii(),
                    Color = pLayerTableRecord.color().color(),
                    ColorIndex = pLayerTableRecord.color().colorIndex(),
                    Name = pLayerTableRecord.getName(),
                };
                layerPacket.Layers.Add(layerItem);

                // Without step the iterator never reaches done and the loop does not end.
                pIter.step();
            }

            // The layer file carries index 0 and the packet count. This class sets m_packetIndex
            // to 1 and never changes it, so the count is 1.
            layerPacket.Index = 0;
            layerPacket.Count = m_packetIndex;

            // Layer data has its own fixed file name, separate from the numbered geometry files
            // written by EndExport.
            string filePath = Path.Combine(m_packetPath, "geometry.p2d");

            // The delete matters because File.OpenWrite does not truncate an existing file, so a
            // shorter packet would otherwise leave stale trailing bytes.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            var OutFs = File.OpenWrite(filePath);
            var output = new Google.Protobuf.CodedOutputStream(OutFs);
            layerPacket.WriteTo(output);
            // The coded stream buffers its output, so it must be flushed before the file stream is
            // flushed and closed, or the tail of the packet is lost.
            output.Flush();
            OutFs.Flush();
            OutFs.Close();
        }

        public void StartExportLine(string id)
        {
            m_curObject = new P2dExportObject();
            m_curObject.Id = id;
            m_curObject.Type = P2dExportType.Line;
        }

        public void EndExportLine()
        {
            // Returns silently when no object is open, as after EndExportBlock has cleared it.
            if (m_curObject == null) return;
            if (m_packet == null) m_packet = new Packet2d();

            var line = m_curObject.ToLine();

            m_packet.Lines.Add(line);
            // A curve that also received vertex data is stored twice: as a line built from its
            // points and as a mesh built from its vertices and indexes.
            if(m_curObject.Vertexs.Count > 0)
            {
                m_packet.Meshs.Add(m_curObject.ToMesh());
            }
            m_curObject.Dispose();
        }

        public void StartExportMesh(string id)
        {
            m_curObject = new P2dExportObject();
            m_curObject.Id = id;
            m_curObject.Type = P2dExportType.Mesh;
        }

        public void EndExportMesh()
        {
            if (m_curObject == null) return;
            if (m_packet == null) m_packet = new Packet2d();

            var mesh = m_curObject.ToMesh();
            m_packet.Meshs.Add(mesh);
            m_curObject.Dispose();
        }

        /// <summary>
        /// Block references are only bracketed; the object's data is dropped rather than added to
        /// the packet.
        /// </summary>
        private void EndBlockReference()
        {
            m_curObject.Dispose();
        }

        private void StartExportBlock(string sHandle)
        {
            m_curObject = new P2dExportObject();
            m_curObject.Id = sHandle;
            m_curObject.Type = P2dExportType.Block;
        }

        private void StartExportBlockReference(string sHandle)
        {
            m_curObject = new P2dExportObject();
            m_curObject.Id = sHandle;
            m_curObject.Type = P2dExportType.BlockReference;
        }

        public void EndExportBlock()
        {
            if (m_curObject == null)
            {
                return;
            }

            // A block goes into the block table only after some line or mesh has created the
            // packet; a block ended before that is discarded without ToBlock being called.
            if (m_packet == null)
            {
                return;
            }

            var block = m_curObject.ToBlock();

            m_packet.BlockTable.Add(block);
            m_curObject.Dispose();
            // Clearing the current object makes the Export* setters ignore later calls, and
            // GetExportType returns None until the next Start call or until EndDraw makes the
            // enclosing drawable's object current again.
            m_curObject = null;
        }

        public void EndExport()
        {
            if (m_packet == null) return;

            // With the index at 1, the file becomes geometry_1.p2d.
            m_packet.Index = m_packetIndex;
            writeToFile(m_packet, Path.Combine(m_packetPath, string.Format("geometry_{0}.p2d", m_packetIndex)));
        }

        public void PushIndent()
        {
            m_indentLevel = m_indentLevel + 2;
        }

        public void PopIndent()
        {
            m_indentLevel = m_indentLevel - 2;
        }

        public int CurrIndent()
        {
            return m_indentLevel;
        }

        private void writeToFile(Packet2d packet, string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            var OutFs = File.Create(path);
            var output = new Google.Protobuf.CodedOutputStream(OutFs);

            packet.WriteTo(output);
            // Same flush order as in ExportLayer: first the coded stream, then the file stream.
            output.Flush();
            OutFs.Flush();

            OutFs.Close();
        }

        public void ExportColor(uint color)
        {
            if (m_curObject == null) return;
            m_curObject.Color = color;
        }

        public void ExportColorIndex(uint colorIndex)
        {
            if (m_curObject == null) return;
            m_curObject.ColorIndex = colorIndex;
        }

        public void ExportBlockId(string blockId)
        {
            if (m_curObject == null) return;
            m_curObject.BlockId = blockId;
        }

        /// <summary>
        /// Points are kept as OdGePoint3d values, whereas vertices are flattened into doubles.
        /// </summary>
        public void ExportPoint(params OdGePoint3d[] points)
        {
            if (m_curObject == null) return;

            foreach (var d in points)
            {
                m_curObject.Points.Add(d);
            }
        }

        public void ExportLayerId(string layerId)
        {
            if (m_curObject == null) return;
            m_curObject.LayerId = layerId;
        }

        public void ExportVertexs(OdGePoint3d[] points)
        {
            if (m_curObject == null) return;

            foreach (var p in points)
            {
                // Each point is flattened to its x, y and z in that order, so two points add six
                // doubles.
                m_curObject.Vertexs.AddRange(new double[3] { p.x, p.y, p.z });
            }
        }

        public void ExportIndexes(OdGePoint3d[] points)
        {
            if (m_curObject == null) return;

            foreach (var p in points)
            {
                m_curObject.Vertexs.AddRange(new double[3] { p.x, p.y, p.z });
            }
        }

        public void ExportIndexes(params int[] faces)
        {
            if (m_curObject == null) return;

            // Face indexes are appended exactly as given, with no check against the vertex count.
            m_curObject.Indexes.AddRange(faces);
        }

        public P2dExportType GetExportType()
        {
            // None means either that no object is open or that the open one came from
            // StartExportOther.
            if (m_curObject == null) return P2dExportType.None;
            return m_curObject.Type;
        }

        public void StartExportOther(string sHandle)
        {
            m_curObject = new P2dExportObject();
            m_curObject.Id = sHandle;
            m_curObject.Type = P2dExportType.None;
        }

        /// <summary>
        /// Like EndBlockReference, this only releases the object; nothing is added to the packet.
        /// </summary>
        public void EndExportOther(string sHandle)
        {
           
            if (m_curObject == null) return;
            m_curObject.Dispose();
        }

        /// <summary>
        /// 处理一个图元之前。
        /// </summary>
        public bool StartDraw(OdGiDrawable drawable)
        {
            OdDbObject odDbObject = drawable as OdDbObject;

            bool bDbObject = false;

            if (odDbObject != null)
                bDbObject = odDbObject.isDBRO();

            // Drawables that are not database-resident all share the fixed id "non-DbResident".
            string sHandle = bDbObject ? odDbObject.objectId().getHandle().ToString() : "non-DbResident";

            // The outer object is saved before any Start call replaces m_curObject, even when this
            // method returns false; EndDraw pops it back, so each StartDraw needs exactly one
            // matching EndDraw.
            m_outerObjects.Push(m_curObject);

            bool bReturnFalse = false;

            // Curves become lines, and both kinds of text become meshes; each is tagged with the
            // handles of its owning block and its layer.
            if (odDbObject is OdDbCurve)
            {
                OdDbCurve odDbCurve = odDbObject as OdDbCurve;

                StartExportLine(sHandle);

                ExportBlockId(odDbCurve.blockId().getHandle().ToString());
                ExportLayerId(odDbCurve.layerId().getHandle().ToString());
            }
            else if(odDbObject is OdDbMText)
            {
                OdDbMText mtext = odDbObject as OdDbMText;

                StartExportMesh(sHandle);

                ExportBlockId(mtext.blockId().getHandle().ToString());
                ExportLayerId(mtext.layerId().getHandle().ToString());
            }

            else if(odDbObject is OdDbText)
            {
                OdDbText text = odDbObject as OdDbText;

                StartExportMesh(sHandle);

                ExportBlockId(text.blockId().getHandle().ToString());
                ExportLayerId(text.layerId().getHandle().ToString());
            }

            else if (odDbObject is OdDbBlockReference)
            {
                StartExportBlockReference(sHandle);
            }
            else if (odDbObject is OdDbBlockTableRecord)
            {
                StartExportBlock(sHandle);
            }
            else if (!(odDbObject is OdDbDimension))
            {
                bReturnFalse = true;
            }

            return !bReturnFalse;
        }

        public void EndDraw(OdGiDrawable drawable)
        {
            // Picks the End* method by the drawable's type, the same way StartDraw chose the
            // Start* method; dimensions and other types end nothing.
            if (drawable is OdDbCurve)
            {
                EndExportLine();
            }
            else if (drawable is OdDbText || drawable is OdDbMText)
            {
                EndExportMesh();
            }
            else if (drawable is OdDbBlockTableRecord)
            {
                EndExportBlock();
            }
            else if (drawable is OdDbBlockReference)
            {
                EndBlockReference();
            }

            // Restores the object that was current before the matching StartDraw, which may be
            // null at top level.
            m_curObject = m_outerObjects.Pop();
            PopIndent();
        }

    }

    /// <summary>
    /// Host services that take all of their behaviour from ExHostAppServices through the base
    /// constructor.
    /// </summary>
    class OdExHostAppServices : ExHostAppServices
    {
        public OdExHostAppServices()
            : base()
        {

        }
    }
}

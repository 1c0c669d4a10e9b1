/*
 * Gathers one drawable's attributes and geometry (points for a line, vertex and index lists for a
 * mesh) and turns them into the matching message. The Type property records which kind it is, but
 * no conversion reads it, so the caller chooses ToLine, ToMesh or ToBlock. Dispose empties only
 * the geometry lists, so the same instance can be filled again for the next drawable.
 */
using System.Collections.Generic;
using Teigha.Core;

namespace OdaReader
{
    /// <summary>
    /// The drawable that P2dExport is collecting, copied into a Line, Mesh or Block message when it
    /// ends.
    /// </summary>
    class P2dExportObject
    {
        public string Id { get; set; } = "";
        public P2dExportType Type { get; set; }
        public uint Color { get; set; }
        public uint ColorIndex { get; set; }
        public string BlockId { get; set; } = "";
        public string LayerId { get; set; } = "";
        public List<OdGePoint3d> Points { get; } = new List<OdGePoint3d>();
        public List<double> Vertexs { get; } = new List<double>();
        public List<int> Indexes { get; } = new List<int>();

        public Line ToLine()
        {
            var line = new Line()
            {
                Id = Id,
                BlockId = BlockId,
                LayerId = LayerId,
                Color = Color,
                ColorIndex = ColorIndex,
            };
            foreach (var p in Points)
            {
                // Each point becomes its own x, y, z array, so a two-point segment adds two
                // entries.
                line.Points.Add(new double[3] { p.x, p.y, p.z });
            }
            return line;
        }

        public Mesh ToMesh()
        {
            var mesh = new Mesh()
            {
                Id = Id,
                BlockId = BlockId,
                LayerId = LayerId,
                Color = Color,
                ColorIndex = ColorIndex,
            };
            mesh.Vertexs.Add(Vertexs);
            mesh.Indexes.Add(Indexes);
            return mesh;
        }

        public Block ToBlock()
        {
            // Only the id is carried over; colours, layer, block id and any collected geometry are
            // dropped.
            return new Block() { Id = Id };
        }

        /// <summary>
        /// Drops the collected geometry; the ids and colours stay.
        /// </summary>
        public void Dispose()
        {
            Points.Clear();
            Vertexs.Clear();
            Indexes.Clear();
        }
    }
}

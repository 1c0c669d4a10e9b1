/*
 * Tests that drive Reader through InitOda, Read, Export and UnInitOda on drawing.dxf, then decode
 * the Packet2d files it writes into a "packet" folder under the work path. Every conversion gets a
 * fresh temp work path, so tests share only the static drawing path and never see each other's
 * output. Other tests cover the entry point, a database handed in through Set without InitOda, and
 * a recording IP2dExport proxy that checks the order of the calls Reader makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Teigha.TD;
using Xunit;

namespace OdaReader.Tests
{
    /// <summary>
    /// Runs the jobs through Reader as Program.Main joins it, on drawing.dxf: layers 0, Walls and
    /// Text; a line, circle, arc, closed polyline, point, text and mtext; an INSERT of block Door
    /// (handle 20) and a DIMENSION whose block is *D1 (handle 30).
    /// </summary>
    public class ReaderTests
    {
        /// <summary>
        /// Resolved against the test output directory, so drawing.dxf has to be copied there with
        /// the build.
        /// </summary>
        private static readonly string s_drawing = Path.Combine(AppContext.BaseDirectory, "drawing.dxf");

        private static string NewWorkPath()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call names a new
            // folder; nothing creates it here, and the export test relies on Export doing so.
            return Path.Combine(Path.GetTempPath(), "odareader-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Runs the whole sequence once, with UnInitOda after Export, and returns the packet folder
        /// inside the new work path.
        /// </summary>
        private static string Convert(string drawing)
        {
            string workPath = NewWorkPath();
            Reader r = new Reader();
            r.InitOda();
            r.Read(drawing);
            r.Export(workPath);
            r.UnInitOda();
            return Path.Combine(workPath, "packet");
        }

        /// <summary>
        /// Reads the whole file and decodes it with the generated message parser.
        /// </summary>
        private static Packet2d Parse(string packetPath, string name)
        {
            return Packet2d.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(packetPath, name)));
        }

        /// <summary>
        /// geometry_1.p2d holds the lines and meshes, while geometry.p2d holds only the layers.
        /// </summary>
        private static Packet2d Geometry()
        {
            return Parse(Convert(s_drawing), "geometry_1.p2d");
        }

        [Fact]
        public void MainConvertsTheDrawingGivenInItsArguments()
        {
            string workPath = NewWorkPath();
            // Invoke takes an object[] of parameters, so the string[] is wrapped; passed bare, its
            // two strings would be read as two arguments to a one-parameter Main.
            typeof(Reader).Assembly.EntryPoint.Invoke(null, new object[] { new[] { s_drawing, workPath } });

            string packetPath = Path.Combine(workPath, "packet");
            Assert.Equal(new[] { "geometry.p2d", "geometry_1.p2d" },
                Directory.GetFiles(packetPath).Select(Path.GetFileName).Order(StringComparer.Ordinal));
            Packet2d layers = Parse(packetPath, "geometry.p2d");
            Assert.Equal((0u, 1u), (layers.Index, layers.Count));
            Assert.Equal(1u, Parse(packetPath, "geometry_1.p2d").Index);
        }

        [Fact]
        public void LayersKeepTheirHandleColourAndName()
        {
            Packet2d packet = Parse(Convert(s_drawing), "geometry.p2d");

            // Each layer is formatted as "Id Color ColorIndex Name"; layer 0 with handle 10 gives
            // "10 0 7 0".
            Assert.Equal(new[] { "10 0 7 0", "11 16711680 1 Walls", "12 0 5 Text" },
                packet.Layers.Select(l => $"{l.Id} {l.Color} {l.ColorIndex} {l.Name}"));
        }

        [Fact]
        public void CurvesBecomeLinesWithTheirPointsIdsAndColours()
        {
            Dictionary<string, Line> lines = Geometry().Lines.ToDictionary(l => l.Id);

            // Three block lines and four model-space curves; the point is skipped.
            Assert.Equal(new[] { "21", "22", "31", "40", "41", "42", "43" }, lines.Keys.OrderBy(k => k));
            Line line = lines["40"];
            Assert.Equal(new double[] { 0, 0, 0, 10, 0, 0 }, line.Points);
            Assert.Equal(("11", 256u), (line.LayerId, line.ColorIndex));
            // Model-space curves share one BlockId, the model space record, which is also the last
            // entry of the block table.
            Assert.Equal(lines["41"].BlockId, line.BlockId);

            Line circle = lines["41"];
            Assert.Equal(3u, circle.ColorIndex);
            // More than 12 coordinates means more than four points, so the circle arrives
            // tessellated rather than as a few vertices.
            Assert.True(circle.Points.Count > 12);
            for (int i = 0; i < circle.Points.Count; i += 3)
            {
                // Every x,y pair must lie at distance 2 from (5,5), rounded to 9 decimal places.
                Assert.Equal(2, Math.Sqrt(Math.Pow(circle.Points[i] - 5, 2) + Math.Pow(circle.Points[i + 1] - 5, 2)), 9);
            }

            List<double> arc = lines["42"].Points.ToList();
            // Only the arc's ends are checked: it starts at (1,0,0) and its last point has x 0 and
            // y 1.
            Assert.Equal(new[] { 1.0, 0, 0 }, arc.Take(3));
            Assert.Equal(0, arc[arc.Count - 3], 9);
            Assert.Equal(1, arc[arc.Count - 2], 9);

            // Twelve numbers are four points: three corners, then (0,0,0) repeated to close the
            // polyline.
            Assert.Equal(new double[] { 0, 0, 0, 4, 0, 0, 4, 3, 0, 0, 0, 0 }, lines["43"].Points);
        }

        [Fact]
        public void TextAndMTextBecomeMeshesWithOneFaceList()
        {
            Dictionary<string, Mesh> meshs = Geometry().Meshs.ToDictionary(m => m.Id);

            Assert.Equal(new[] { "44", "45" }, meshs.Keys.OrderBy(k => k));
            Mesh text = meshs["44"];
            // Four corners of the text box from (1,2) to (6,4.5), one x,y,z triple each.
            Assert.Equal(new double[] { 1, 2, 0, 6, 2, 0, 6, 4.5, 0, 1, 4.5, 0 }, text.Vertexs);
            // The leading 4 is the face's vertex count, followed by its four vertex indexes.
            Assert.Equal(new[] { 4, 0, 1, 2, 3 }, text.Indexes);
            Assert.Equal(("12", 256u), (text.LayerId, text.ColorIndex));
            Assert.Equal(new[] { 4, 0, 1, 2, 3 }, meshs["45"].Indexes);
        }

        [Fact]
        public void InsertAndDimensionExportTheirBlocks()
        {
            Packet2d packet = Geometry();
            Dictionary<string, Line> lines = packet.Lines.ToDictionary(l => l.Id);

            // Lines inside a block carry the handle of the block they belong to: 20 for Door, 30
            // for *D1.
            Assert.Equal("20", lines["21"].BlockId);
            Assert.Equal("20", lines["22"].BlockId);
            Assert.Equal("30", lines["31"].BlockId);
            // The model space ends last, after the INSERT and DIMENSION that end its entities.
            Assert.Equal(new[] { "20", "30", lines["40"].BlockId }, packet.BlockTable.Select(b => b.Id));
        }

        [Fact]
        public void ExportCreatesTheWorkPathAndReplacesThePacketFolder()
        {
            string packetPath = Convert(s_drawing);
            string workPath = Path.GetDirectoryName(packetPath);
            // Plants a stale file so the test can show that Export replaces the whole packet
            // folder.
            File.WriteAllText(Path.Combine(packetPath, "geometry_2.p2d"), "old");

            Reader r = new Reader();
            r.InitOda();
            r.Read(s_drawing);
            r.Export(workPath);
            r.UnInitOda();

            Assert.Equal(2, Directory.GetFiles(packetPath).Length);
            Assert.False(File.Exists(Path.Combine(packetPath, "geometry_2.p2d")));
        }

        [Fact]
        public void CallersDatabaseExportsWithoutInitOda()
        {
            string workPath = NewWorkPath();
            Reader r = new Reader();
            // The database comes from ExHostAppServices.readFile and is handed over through Set,
            // with no InitOda or Read call.
            r.Set(new ExHostAppServices().readFile(s_drawing));
            r.Export(workPath);

            Assert.Equal(7, Parse(Path.Combine(workPath, "packet"), "geometry_1.p2d").Lines.Count);
        }

        [Fact]
        public void CallersExporterReceivesLayersDrawablesAndGeometry()
        {
            // DispatchProxy.Create builds an IP2dExport whose every call is routed to
            // RecordingExport.Invoke.
            IP2dExport export = DispatchProxy.Create<IP2dExport, RecordingExport>();
            Reader r = new Reader();
            r.InitOda();
            r.Read(s_drawing);
            r.Export(export);
            r.UnInitOda();

            // Cast through object because the static type is the interface, while the proxy
            // instance derives from RecordingExport.
            List<string> calls = ((RecordingExport)(object)export).Calls;
            // The model space, its nine entities, two block records and their three lines.
            Assert.Equal(15, calls.Count(c => c == "StartDraw"));
            Assert.Equal(15, calls.Count(c => c == "EndDraw"));
            Assert.Equal(7, calls.Count(c => c == "ExportPoint"));
            // Layers are exported after all geometry, and EndExport is always the final call.
            Assert.Equal(new[] { "ExportLayer", "EndExport" }, calls.Skip(calls.Count - 2));
        }

        [Fact]
        public void DrawingWithNothingToExportWritesOnlyTheLayers()
        {
            string drawing = Path.GetTempFileName();
            // A minimal DXF holding only an ENTITIES section with one POINT, which gets skipped,
            // so no geometry file should appear.
            File.WriteAllText(drawing, "0\nSECTION\n2\nENTITIES\n0\nPOINT\n0\nENDSEC\n0\nEOF\n");

            string packetPath = Convert(drawing);

            Assert.Equal(new[] { "geometry.p2d" }, Directory.GetFiles(packetPath).Select(Path.GetFileName));
            // Layer 0 is still exported even though the file has no layer table.
            Assert.Equal("0", Parse(packetPath, "geometry.p2d").Layers.Single().Name);
        }

        [Fact]
        public void MissingDrawingThrows()
        {
            Reader r = new Reader();
            r.InitOda();

            // The path sits in a folder that is never created, so the file cannot exist.
            Assert.Throws<FileNotFoundException>(() => r.Read(NewWorkPath() + ".dxf"));
        }

        /// <summary>
        /// An exporter of the caller's that records the name of every call, and takes every drawable.
        /// </summary>
        public class RecordingExport : DispatchProxy
        {
            /// <summary>
            /// Filled in call order by Invoke.
            /// </summary>
            public List<string> Calls = new List<string>();

            /// <summary>
            /// Returns true for bool methods so every drawable is taken, a default value for other
            /// value types, and null for void and reference returns.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add(targetMethod.Name);
                if (targetMethod.ReturnType == typeof(bool)) return true;
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}

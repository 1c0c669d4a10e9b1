// Stand-in for the ODA SDK (Teigha.TD): reads the ASCII DXF subset that README.md lists into an
// OdDbDatabase. DWG is not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teigha.Core;

namespace Teigha.TD
{
    internal static class DxfReader
    {
        /// <summary>
        /// One group code 0 record: its type and the group codes and values that follow it.
        /// </summary>
        private class Record
        {
            public string Type;
            public List<KeyValuePair<int, string>> Groups = new List<KeyValuePair<int, string>>();

            public string text(int code, string fallback)
            {
                foreach (KeyValuePair<int, string> group in Groups)
                {
                    if (group.Key == code) return group.Value;
                }
                return fallback;
            }

            public double number(int code, double fallback)
            {
                string value = text(code, null);
                return value == null ? fallback : parse(value);
            }

            public static double parse(string value)
            {
                return double.Parse(value, CultureInfo.InvariantCulture);
            }

            public OdGePoint3d point(int code)
            {
                return new OdGePoint3d(number(code, 0), number(code + 10, 0), number(code + 20, 0));
            }
        }

        public static OdDbDatabase Read(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length > 0 && lines[0].StartsWith("AC10"))
                throw new NotSupportedException(path + " is a DWG file; the stand-in for the ODA SDK reads ASCII DXF only.");

            List<Record> records = new List<Record>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (!int.TryParse(lines[i], out int code) || (code != 0 && records.Count == 0))
                    throw new InvalidDataException(path + " is not an ASCII DXF file.");
                if (code == 0)
                    records.Add(new Record { Type = lines[i + 1].Trim() });
                else
                    records[records.Count - 1].Groups.Add(new KeyValuePair<int, string>(code, lines[i + 1].Trim()));
            }
            if (records.Count == 0)
                throw new InvalidDataException(path + " is not an ASCII DXF file.");

            // Objects without a group 5 handle take handles above every handle in the file.
            ulong handseed = 1 + records.SelectMany(r => r.Groups).Where(g => g.Key == 5)
                .Select(g => ulong.Parse(g.Value, NumberStyles.HexNumber)).DefaultIfEmpty(0UL).Max();
            OdDbDatabase db = new OdDbDatabase(handseed);

            // block is the record that takes the entities that follow: the model space in ENTITIES,
            // the current block between BLOCK and ENDBLK.
            string section = null;
            OdDbBlockTableRecord block = null;
            foreach (Record r in records)
            {
                if (r.Type == "SECTION")
                {
                    section = r.text(2, null);
                    block = section == "ENTITIES" ? db.getModelSpaceId().openObject() as OdDbBlockTableRecord : null;
                }
                else if (r.Type == "ENDSEC")
                {
                    section = null;
                    block = null;
                }
                else if (section == "TABLES" && r.Type == "LAYER")
                {
                    OdDbLayerTableRecord layer = db.getLayer(r.text(2, "0"));
                    setHandle(layer, r);
                    layer.m_color = color(r, 7);
                }
                else if (section == "BLOCKS" && r.Type == "BLOCK")
                {
                    // The block's base point (group 10) is not read, whereas the SDK stores it as
                    // the block's origin.
                    block = db.getBlock(r.text(2, ""));
                    setHandle(block, r);
                }
                else if (section == "BLOCKS" && r.Type == "ENDBLK")
                    block = null;
                else if (block != null)
                    addEntity(db, block, r);
            }
            return db;
        }

        private static void setHandle(OdDbObject obj, Record r)
        {
            string handle = r.text(5, null);
            if (handle != null) obj.m_handle = new OdDbHandle(ulong.Parse(handle, NumberStyles.HexNumber));
        }

        private static OdCmColor color(Record r, uint colorIndex)
        {
            // A negative colour index marks a layer that is off; its colour is the absolute value.
            return new OdCmColor((uint)r.number(420, 0), (uint)Math.Abs(r.number(62, colorIndex)));
        }

        private static void addEntity(OdDbDatabase db, OdDbBlockTableRecord owner, Record r)
        {
            OdDbEntity entity;
            switch (r.Type)
            {
                case "LINE":
                    entity = new OdDbLine { m_start = r.point(10), m_end = r.point(11) };
                    break;
                case "CIRCLE":
                    // No entity reads its extrusion direction (group 210) or thickness, so every
                    // circle and arc is taken to face along Z; the SDK keeps both.
                    entity = new OdDbCircle { m_center = r.point(10), m_radius = r.number(40, 0) };
                    break;
                case "ARC":
                    entity = new OdDbArc
                    {
                        m_center = r.point(10),
                        m_radius = r.number(40, 0),
                        m_startAngle = r.number(50, 0) * Math.PI / 180,
                        m_endAngle = r.number(51, 0) * Math.PI / 180
                    };
                    break;
                case "LWPOLYLINE":
                    List<OdGePoint3d> points = new List<OdGePoint3d>();
                    foreach (KeyValuePair<int, string> group in r.Groups)
                    {
                        // Only groups 10 and 20 are read. Bulges (42), widths and elevation (38)
                        // are skipped, so every segment comes out straight, unlike the SDK's
                        // reading of the same entity.
                        if (group.Key == 10) points.Add(new OdGePoint3d(Record.parse(group.Value), 0, 0));
                        else if (group.Key == 20) points[points.Count - 1].y = Record.parse(group.Value);
                    }
                    entity = new OdDbPolyline { m_points = points.ToArray(), m_closed = ((int)r.number(70, 0) & 1) != 0 };
                    break;
                case "TEXT":
                case "MTEXT":
                    OdDbText text = r.Type == "TEXT" ? new OdDbText() : new OdDbMText();
                    text.m_position = r.point(10);
                    text.m_height = r.number(40, 0);
                    text.m_text = r.text(1, "");
                    entity = text;
                    break;
                case "INSERT":
                    entity = new OdDbBlockReference { m_block = db.getBlock(r.text(2, "")) };
                    break;
                case "DIMENSION":
                    entity = new OdDbDimension { m_block = db.getBlock(r.text(2, "")) };
                    break;
                default:
                    entity = new OdDbEntity();
                    break;
            }
            entity.m_handle = db.newHandle();
            setHandle(entity, r);
            entity.m_owner = owner;
            entity.m_layer = db.getLayer(r.text(8, "0"));
            entity.m_color = color(r, 256);
            owner.m_entities.Add(entity);
        }
    }
}

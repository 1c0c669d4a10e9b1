// Stand-in for the ODA SDK (Teigha.TD): the database, its tables and entities, with only the
// members that OdaReader and this stand-in call. DxfReader fills it from an ASCII DXF file.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Core;

namespace Teigha.TD
{
    public static class TD_Db
    {
        public static void odInitialize(OdExSystemServices services)
        {
        }

        public static void odUninitialize()
        {
        }

        /// <summary>
        /// Has the device create one view that draws the model space, and returns the helper over
        /// the device.
        /// </summary>
        public static OdGsModelLayoutHelper setupActiveLayoutViews(OdGsDevice device, OdGiContextForDbDatabase ctx)
        {
            // The SDK sets up the views of the database's active layout, which may be a paper
            // layout; here the view always draws the model space, whatever layout is active.
            OdGsView view = device.createView();
            device.addView(view);
            view.add(ctx.getDatabase().getModelSpaceId().openObject());
            return new OdGsModelLayoutHelper(device);
        }
    }

    public class ExHostAppServices
    {
        /// <summary>
        /// Only ASCII DXF is read, through DxfReader; the SDK's readFile also opens DWG files.
        /// </summary>
        public OdDbDatabase readFile(string path)
        {
            return DxfReader.Read(path);
        }
    }

    public class OdGiContextForDbDatabase
    {
        private OdDbDatabase m_database;

        public static OdGiContextForDbDatabase createObject()
        {
            return new OdGiContextForDbDatabase();
        }

        public void enableGsModel(bool enable)
        {
        }

        public void setDatabase(OdDbDatabase database)
        {
            m_database = database;
        }

        public OdDbDatabase getDatabase()
        {
            return m_database;
        }
    }

    public class OdDbDatabase
    {
        private ulong m_handseed;
        private OdDbLayerTable m_layers = new OdDbLayerTable();
        private Dictionary<string, OdDbBlockTableRecord> m_blocks =
            new Dictionary<string, OdDbBlockTableRecord>(StringComparer.OrdinalIgnoreCase);
        private OdDbBlockTableRecord m_modelSpace;

        internal OdDbDatabase(ulong handseed)
        {
            m_handseed = handseed;
            getLayer("0");
            m_modelSpace = getBlock("*Model_Space");
        }

        // Graphics are drawn from the entities themselves, so there is nothing to flush.
        public void enableGraphicsFlush(bool enable)
        {
        }

        public OdDbObjectId getModelSpaceId()
        {
            return m_modelSpace.objectId();
        }

        public OdDbObjectId getLayerTableId()
        {
            return m_layers.objectId();
        }

        internal OdDbHandle newHandle()
        {
            return new OdDbHandle(m_handseed++);
        }

        internal OdDbLayerTableRecord getLayer(string name)
        {
            OdDbLayerTableRecord layer = m_layers.m_records.Cast<OdDbLayerTableRecord>()
                .FirstOrDefault(l => string.Equals(l.getName(), name, StringComparison.OrdinalIgnoreCase));
            if (layer == null)
            {
                layer = new OdDbLayerTableRecord { m_name = name, m_handle = newHandle() };
                m_layers.m_records.Add(layer);
            }
            return layer;
        }

        internal OdDbBlockTableRecord getBlock(string name)
        {
            if (!m_blocks.TryGetValue(name, out OdDbBlockTableRecord block))
            {
                block = new OdDbBlockTableRecord { m_handle = newHandle() };
                m_blocks.Add(name, block);
            }
            return block;
        }
    }

    public class OdDbHandle
    {
        private ulong m_value;

        public OdDbHandle(ulong value)
        {
            m_value = value;
        }

        public string ascii()
        {
            return m_value.ToString("X");
        }

        public override string ToString()
        {
            return ascii();
        }
    }

    public class OdDbObjectId
    {
        private OdDbObject m_object;

        public OdDbObjectId(OdDbObject obj)
        {
            m_object = obj;
        }

        public OdDbObject openObject()
        {
            return m_object;
        }

        /// <summary>
        /// No check is made here, where the SDK's safeOpenObject throws when the object cannot be
        /// opened; this stub returns whatever object the id holds.
        /// </summary>
        public OdDbObject safeOpenObject()
        {
            return m_object;
        }

        public OdDbHandle getHandle()
        {
            return m_object.m_handle;
        }
    }

    public class OdDbObject : OdGiDrawable
    {
        // Null while the object is not in a database.
        internal OdDbHandle m_handle;

        public bool isDBRO()
        {
            return m_handle != null;
        }

        public OdDbObjectId objectId()
        {
            return new OdDbObjectId(this);
        }
    }

    public class OdCmColor
    {
        private uint m_color;
        private uint m_colorIndex;

        public OdCmColor(uint color, uint colorIndex)
        {
            m_color = color;
            m_colorIndex = colorIndex;
        }

        public uint color()
        {
            return m_color;
        }

        public uint colorIndex()
        {
            return m_colorIndex;
        }
    }

    public class OdDbSymbolTable : OdDbObject
    {
        internal List<OdDbObject> m_records = new List<OdDbObject>();

        public OdDbSymbolTableIterator newIterator()
        {
            return new OdDbSymbolTableIterator(m_records);
        }
    }

    public class OdDbLayerTable : OdDbSymbolTable
    {
    }

    public class OdDbSymbolTableIterator
    {
        private List<OdDbObject> m_records;
        private int m_index;

        internal OdDbSymbolTableIterator(List<OdDbObject> records)
        {
            m_records = records;
        }

        public void start()
        {
            m_index = 0;
        }

        public bool done()
        {
            return m_index >= m_records.Count;
        }

        public void step()
        {
            m_index++;
        }

        public OdDbObjectId getRecordId()
        {
            return m_records[m_index].objectId();
        }
    }

    public class OdDbLayerTableRecord : OdDbObject
    {
        internal string m_name;
        internal OdCmColor m_color = new OdCmColor(0, 7);

        public OdCmColor color()
        {
            return m_color;
        }

        public string getName()
        {
            return m_name;
        }
    }

    public class OdDbBlockTableRecord : OdDbObject
    {
        internal List<OdDbEntity> m_entities = new List<OdDbEntity>();

        public override void worldDraw(OdGiWorldDraw wd)
        {
            foreach (OdDbEntity entity in m_entities)
            {
                wd.draw(entity);
            }
        }
    }

    /// <summary>
    /// An entity of a type the stand-in does not draw is kept as a plain OdDbEntity.
    /// </summary>
    public class OdDbEntity : OdDbObject
    {
        internal OdDbBlockTableRecord m_owner;
        internal OdDbLayerTableRecord m_layer;
        internal OdCmColor m_color = new OdCmColor(0, 256);

        public OdDbObjectId blockId()
        {
            return m_owner.objectId();
        }

        public OdDbObjectId layerId()
        {
            return m_layer.objectId();
        }

        public OdCmColor color()
        {
            return m_color;
        }
    }

    public class OdDbCurve : OdDbEntity
    {
    }

    public class OdDbLine : OdDbCurve
    {
        internal OdGePoint3d m_start = new OdGePoint3d(0, 0, 0);
        internal OdGePoint3d m_end = new OdGePoint3d(0, 0, 0);

        public override void worldDraw(OdGiWorldDraw wd)
        {
            wd.geometry().polylineProc([m_start, m_end], OdGeVector3d.kZAxis, null, IntPtr.Zero);
        }
    }

    public class OdDbCircle : OdDbCurve
    {
        internal OdGePoint3d m_center;
        internal double m_radius;

        public override void worldDraw(OdGiWorldDraw wd)
        {
            wd.geometry().circleProc(m_center, m_radius, OdGeVector3d.kZAxis, null);
        }
    }

    public class OdDbArc : OdDbCircle
    {
        // Radians, counter-clockwise from the X axis.
        internal double m_startAngle;
        internal double m_endAngle;

        public override void worldDraw(OdGiWorldDraw wd)
        {
            double sweep = m_endAngle - m_startAngle;
            OdGeVector3d start = new OdGeVector3d(Math.Cos(m_startAngle), Math.Sin(m_startAngle), 0);
            wd.geometry().circularArcProc(m_center, m_radius, OdGeVector3d.kZAxis, start,
                sweep > 0 ? sweep : sweep + 2 * Math.PI, OdGiArcType.kOdGiArcSimple, null);
        }
    }

    public class OdDbPolyline : OdDbCurve
    {
        internal OdGePoint3d[] m_points;
        internal bool m_closed;

        public override void worldDraw(OdGiWorldDraw wd)
        {
            // Every segment is straight here: there are no bulges, widths or elevation, whereas
            // the SDK's polyline draws bulged segments as arcs.
            wd.geometry().plineProc(new OdGiPolyline(m_points, m_closed), null, 0, 0);
        }
    }

    public class OdDbText : OdDbEntity
    {
        internal OdGePoint3d m_position;
        internal double m_height;
        internal string m_text;

        public override void worldDraw(OdGiWorldDraw wd)
        {
            // Rotation, alignment and font are not kept, so the text always runs along the X axis;
            // the SDK draws text at the entity's rotation and in its text style.
            wd.geometry().textProc(m_position, OdGeVector3d.kXAxis, OdGeVector3d.kYAxis, m_text, false,
                new OdGiTextStyle(m_height), null);
        }
    }

    // Drawn as one line of text, like OdDbText.
    public class OdDbMText : OdDbText
    {
    }

    public class OdDbBlockReference : OdDbEntity
    {
        internal OdDbBlockTableRecord m_block;

        // The insertion transform is not applied.
        public override void worldDraw(OdGiWorldDraw wd)
        {
            wd.draw(m_block);
        }
    }

    public class OdDbDimension : OdDbEntity
    {
        internal OdDbBlockTableRecord m_block;

        public override void worldDraw(OdGiWorldDraw wd)
        {
            wd.draw(m_block);
        }
    }
}

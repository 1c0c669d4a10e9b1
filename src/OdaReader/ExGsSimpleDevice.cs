using Teigha.Core;
using Teigha.TD;

namespace OdaReader
{
    /// <summary>
    /// The device that Reader.Export draws the active layout through: its view hands every
    /// drawable to the exporter and sends the geometry through an OdGiConveyorGeometryDumper.
    /// </summary>
    public class ExGsSimpleDevice : OdGsDevice
    {
        private IP2dExport m_export;

        public ExGsSimpleDevice(IP2dExport export)
        {
            m_export = export;
        }

        public override OdGsView createView()
        {
            return new ExGsSimpleView(m_export);
        }
    }

    class ExGsSimpleView : OdGsView
    {
        private IP2dExport m_export;

        public ExGsSimpleView(IP2dExport export)
            : base(new OdGiConveyorGeometryDumper(export))
        {
            m_export = export;
        }

        /// <summary>
        /// Draws top-level and nested drawables alike. A drawable that StartDraw does not take is
        /// not drawn, but EndDraw still closes it.
        /// </summary>
        public override void draw(OdGiDrawable drawable)
        {
            m_export.PushIndent();
            if (m_export.StartDraw(drawable))
            {
                OdDbEntity entity = drawable as OdDbEntity;
                if (entity != null)
                {
                    m_export.ExportColor(entity.color().color());
                    m_export.ExportColorIndex(entity.color().colorIndex());
                }
                base.draw(drawable);
            }
            m_export.EndDraw(drawable);
        }
    }
}

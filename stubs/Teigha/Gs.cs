// Stand-in for the ODA SDK (Teigha.Core): a device and its views. It renders no pixels: an update
// only has each view draw its drawables into the view's geometry.
using System.Collections.Generic;

namespace Teigha.Core
{
    public class OdGsView : OdGiWorldDraw
    {
        public enum RenderMode
        {
            kFlatShaded
        }

        private List<OdGiDrawable> m_drawables = new List<OdGiDrawable>();

        public OdGsView(OdGiGeometrySimplifier geometry)
            : base(geometry)
        {
        }

        // Every mode draws the same geometry here.
        public void setMode(RenderMode mode)
        {
        }

        public void add(OdGiDrawable drawable)
        {
            m_drawables.Add(drawable);
        }

        public void update()
        {
            foreach (OdGiDrawable drawable in m_drawables)
            {
                draw(drawable);
            }
        }
    }

    public abstract class OdGsDevice : OdRxObject
    {
        private List<OdGsView> m_views = new List<OdGsView>();

        public abstract OdGsView createView();

        public void addView(OdGsView view)
        {
            m_views.Add(view);
        }

        public OdGsView viewAt(int index)
        {
            return m_views[index];
        }

        public void update()
        {
            foreach (OdGsView view in m_views)
            {
                view.update();
            }
        }
    }

    public class OdGsDCRect
    {
        public OdGsDCRect(int xmin, int xmax, int ymin, int ymax)
        {
        }
    }

    /// <summary>
    /// Wraps the device of the active layout. Colours, palette and size matter only to pixels,
    /// which the stand-in does not render.
    /// </summary>
    public class OdGsModelLayoutHelper : OdRxObject
    {
        private OdGsDevice m_device;

        public OdGsModelLayoutHelper(OdGsDevice device)
        {
            m_device = device;
        }

        public static OdGsModelLayoutHelper cast(OdRxObject obj)
        {
            return obj as OdGsModelLayoutHelper;
        }

        public void setBackgroundColor(uint color)
        {
        }

        public void setLogicalPalette(uint[] palette, int numColors)
        {
        }

        public void supportLayoutGsStateSaving()
        {
        }

        public OdGsView activeView()
        {
            return m_device.viewAt(0);
        }

        public void onSize(OdGsDCRect rect)
        {
        }

        public void update()
        {
            m_device.update();
        }
    }
}

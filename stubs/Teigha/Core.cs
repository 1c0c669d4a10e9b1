// Stand-in for the ODA SDK (Teigha.Core): start-up, memory and geometry values, with only the
// members that OdaReader and this stand-in call.
using System;

namespace Teigha.Core
{
    public class MemoryTransaction
    {
    }

    /// <summary>
    /// Managed memory needs no transactions, so they only mark where the SDK would hold them.
    /// </summary>
    public class MemoryManager
    {
        private static readonly MemoryManager s_manager = new MemoryManager();

        public static MemoryManager GetMemoryManager()
        {
            return s_manager;
        }

        public MemoryTransaction StartTransaction()
        {
            return new MemoryTransaction();
        }

        public void StopTransaction(MemoryTransaction transaction)
        {
        }
    }

    public class OdExSystemServices
    {
    }

    public static class Globals
    {
        /// <summary>
        /// Empty here, as are the three below, where the SDK's functions start up and shut down its
        /// graphics-system and GI modules.
        /// </summary>
        public static void odgsInitialize()
        {
        }

        public static void odgiInitialize()
        {
        }

        public static void odgiUninitialize()
        {
        }

        public static void odgsUninitialize()
        {
        }
    }

    public class OdRxObject
    {
    }

    public class OdGeVector3d
    {
        public static readonly OdGeVector3d kXAxis = new OdGeVector3d(1, 0, 0);
        public static readonly OdGeVector3d kYAxis = new OdGeVector3d(0, 1, 0);
        public static readonly OdGeVector3d kZAxis = new OdGeVector3d(0, 0, 1);

        public double x;
        public double y;
        public double z;

        public OdGeVector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double dotProduct(OdGeVector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        public OdGeVector3d crossProduct(OdGeVector3d v)
        {
            return new OdGeVector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        public double length()
        {
            return Math.Sqrt(dotProduct(this));
        }

        public OdGeVector3d normal()
        {
            return this * (1 / length());
        }

        /// <summary>
        /// A unit vector at right angles to this one.
        /// </summary>
        public OdGeVector3d perpVector()
        {
            OdGeVector3d axis = Math.Abs(x) < 0.9 ? kXAxis : kYAxis;
            return (axis - this * (dotProduct(axis) / dotProduct(this))).normal();
        }

        public static OdGeVector3d operator +(OdGeVector3d a, OdGeVector3d b)
        {
            return new OdGeVector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static OdGeVector3d operator -(OdGeVector3d a, OdGeVector3d b)
        {
            return a + b * -1;
        }

        public static OdGeVector3d operator *(OdGeVector3d v, double s)
        {
            return new OdGeVector3d(v.x * s, v.y * s, v.z * s);
        }
    }

    public class OdGePoint3d
    {
        public double x;
        public double y;
        public double z;

        public OdGePoint3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static OdGePoint3d operator +(OdGePoint3d p, OdGeVector3d v)
        {
            return new OdGePoint3d(p.x + v.x, p.y + v.y, p.z + v.z);
        }

        public static OdGeVector3d operator -(OdGePoint3d a, OdGePoint3d b)
        {
            return new OdGeVector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public class OdGePoint2d
    {
    }

    public class OdGeMatrix3d
    {
    }

    public class OdGeNurbCurve3d
    {
    }

    public class OdGeEllipArc3d
    {
    }

    /// <summary>
    /// The circle through three points.
    /// </summary>
    public class OdGeCircArc3d
    {
        private OdGePoint3d m_center;
        private OdGeVector3d m_normal;
        private double m_radius;

        /// <summary>
        /// The SDK's constructor of this shape builds the arc that starts at p1, passes through p2
        /// and ends at p3; this stub keeps only that arc's whole circle (centre, normal and
        /// radius), with no start or end angle.
        /// </summary>
        public OdGeCircArc3d(OdGePoint3d p1, OdGePoint3d p2, OdGePoint3d p3)
        {
            OdGeVector3d a = p1 - p3;
            OdGeVector3d b = p2 - p3;
            OdGeVector3d axb = a.crossProduct(b);
            OdGeVector3d toCenter = (b * a.dotProduct(a) - a * b.dotProduct(b)).crossProduct(axb);
            m_center = p3 + toCenter * (0.5 / axb.dotProduct(axb));
            m_normal = axb.normal();
            m_radius = (p1 - m_center).length();
        }

        public OdGePoint3d center()
        {
            return m_center;
        }

        public double radius()
        {
            return m_radius;
        }

        public OdGeVector3d normal()
        {
            return m_normal;
        }
    }

    public static class AllPalettes
    {
        /// <summary>
        /// 256 entries; the stand-in renders no pixels, so only entry 0, the white background, is
        /// set.
        /// </summary>
        public static uint[] getLightPalette()
        {
            uint[] palette = new uint[256];
            palette[0] = 0xFFFFFF;
            return palette;
        }
    }
}

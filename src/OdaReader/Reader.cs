using Google.Protobuf;
using System;
using Teigha.Core;
using Teigha.TD;

namespace OdaReader
{
    /// <summary>
    /// Holds the ODA lifetime and the current database. InitOda must run before Read or Export, and
    /// UnInitOda last.
    /// </summary>
    public class Reader
    {
        private MemoryManager mMan = null;
        private MemoryTransaction mStartTrans;

        private ExHostAppServices hostApp;

        private OdDbDatabase m_pDb; // Current database.

        public void InitOda()
        {
            // First call OdArxMemoryManagerImpl::init().
            // Use MemoryManager setup class (it's undocumented customer's interface,
            // so, please, don't use this class directly)
            mMan = MemoryManager.GetMemoryManager();

            // Second start memory transaction. 
            mStartTrans = mMan.StartTransaction();

            // Third call odInitialize ().
            // Init Oda system services object
            OdExSystemServices sysServices = new OdExSystemServices();
            // odInitialize must come before the gs and gi initializations and before any file is
            // read.
            TD_Db.odInitialize(sysServices);

            // Forth call odgsInitialize
            Globals.odgsInitialize();
            Globals.odgiInitialize();

            // create host app
            hostApp = new ExHostAppServices();
        }

        public void UnInitOda()
        {
            // Stops the transaction InitOda opened, so that what it holds is freed before the SDK
            // shuts down; it is null when InitOda never ran.
            if (mStartTrans != null)
                mMan.StopTransaction(mStartTrans);
            // Call odgiUninitialize and odgsUninitialize
            Globals.odgiUninitialize();
            // Shuts down in the reverse order of InitOda.
            Globals.odgsUninitialize();
            // Call odUninitialize()
            TD_Db.odUninitialize();
        }

        public void Read(string filePath)
        {
            m_pDb = hostApp.readFile(filePath);
        }

        // Set database from outside
        public void Set(OdDbDatabase database)
        {
            m_pDb = database;
        }
        public void Export(string workPath)
        {
            IP2dExport exportFile = new P2dExport(workPath);
            Export(exportFile);
        }

        public void Export(IP2dExport export)
        {

            // mMan is only set by InitOda, so it is fetched here if still missing.
            if (mMan == null)
                mMan = MemoryManager.GetMemoryManager();
            MemoryTransaction trans = mMan.StartTransaction();
            try
            {
                // Enable create sub-entity objects for data depended graphic.
                m_pDb.enableGraphicsFlush(true);

                OdGiContextForDbDatabase ctx = OdGiContextForDbDatabase.createObject();
                ctx.enableGsModel(true);
                ctx.setDatabase(m_pDb);

                // The device is built over the exporter, so it can hand output to the exporter
                // while the views update.
                ExGsSimpleDevice dev = new ExGsSimpleDevice(export);
                OdGsModelLayoutHelper layoutHelper = OdGsModelLayoutHelper.cast(TD_Db.setupActiveLayoutViews(dev, ctx));

                // Setup device background palette
                uint[] bgpalette = AllPalettes.getLightPalette();
                layoutHelper.setBackgroundColor(bgpalette[0]);
                // The light palette has 256 entries, and entry 0 is also used as the background
                // colour.
                layoutHelper.setLogicalPalette(bgpalette, 256);

                // Set flat shading mode for view
                OdGsView.RenderMode renderMode = OdGsView.RenderMode.kFlatShaded;
                layoutHelper.supportLayoutGsStateSaving();
                layoutHelper.activeView().setMode(renderMode);

                //set Viewport window size as maximum dimesnions for device
                //simple way to fill arbitrary window size is using corresponding viewport orientation
                var rect = new OdGsDCRect(0, 1000, 0, 1000);
                // Gives the device a 1000 by 1000 area before the update regenerates the views.
                layoutHelper.onSize(rect);

                //regenerate and update device
                layoutHelper.update();

                export.ExportLayer(m_pDb);
                // end transaction for DB-resident objects
                mMan.StopTransaction(trans);
                trans = null;
                // Called after the layers are exported and the local transaction is stopped.
                export.EndExport();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Stops the local transaction when an exception skipped its stop above.
                if (trans != null)
                    mMan.StopTransaction(trans);
            }
        }

    }
}

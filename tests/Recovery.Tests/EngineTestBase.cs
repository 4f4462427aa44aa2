/*
 * Gives engine tests one way to open a synthetic EDB file. Open closes any open engine and clears
 * the static item maps, then creates either a normal instance or an advance-scan instance.
 * ScanMailbox goes on to load the private store and takes the test mailbox from the static mailbox
 * table. Folder loads a folder's items before returning it. All of this state is static and
 * shared, so test parallelization is switched off for the whole assembly.
 */
using System.Collections;
using System.IO;
using PrinoVex.Recovery.Edb;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrinoVex.Recovery.Tests
{
    /// <summary>
    /// Opens synthetic EDB files the way the program does, clearing the engine's static state
    /// first.
    /// </summary>
    public abstract class EngineTestBase
    {
        /// <summary>
        /// Must run before every open, because the engine and the maps live in statics that outlive
        /// a single test.
        /// </summary>
        internal static void Reset()
        {
            EdbEngine.CloseEDBEngine();
            EdbMessage.m_hshMessageMap.Clear();
            EdbContact.m_hshContactMap.Clear();
            EdbCalendar.m_hshCalendarMap.Clear();
            EdbTask.m_hshTaskMap.Clear();
            EdbNote.f_hshNoteMap.Clear();
            EdbJounal.m_hshJournalMap.Clear();
            EdbAttachment.m_hshAttachmentMap = new Hashtable();
        }

        internal static EdbEngine Open(string p_strPath, bool p_blAdvance = false)
        {
            Reset();
            string l_strStm = Path.ChangeExtension(p_strPath, ".stm");
            return p_blAdvance ? EdbEngine.CreateEdbInstanceForAdvanceScan(p_strPath, l_strStm, 2) : EdbEngine.CreateEdbInstance(p_strPath, l_strStm);
        }

        internal static EdbMailbox ScanMailbox(string p_strPath, bool p_blAdvance = false)
        {
            EdbEngine l_objEngine = Open(p_strPath, p_blAdvance);
            Assert.NotNull(l_objEngine);
            Assert.True(l_objEngine.InitPrivateStore());
            return (EdbMailbox)EdbMailbox.hshMailbox[Helpers.SyntheticEdb.MailboxId];
        }

        internal static EdbFolder Folder(EdbMailbox p_objMailbox, string p_strId)
        {
            EdbFolder l_objFolder = (EdbFolder)p_objMailbox.MailBoxFolders[p_strId];
            l_objFolder.GetFolderItems();
            return l_objFolder;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using Oyster.Math;

namespace PrinoVex.Recovery.Edb
{
       /// <summary>
       /// Reads the B+ tree of a database file page by page, either collecting leaf page numbers
       /// beneath a root page or descending to the single leaf that should hold a search key. All
       /// page reads go through the one shared reader opened in the constructor. Each recursive
       /// walker has its own path set: it adds a page on entry and removes it on exit, so a page
       /// that reappears beneath itself yields an empty result instead of recursing without end.
       /// </summary>
       internal class B_PlusTree
        {

        /// <summary>
        /// Opened once by the constructor on EdbEngine.m_strEdbPath and passed to every
        /// EdbHelper.GetEdbPageInstance call, so all page reads in this class share one stream
        /// position.
        /// </summary>
        private BinaryReader m_objEdbBinReader;
        private string m_strEdbPath;   
        public bool boolLeafFound;
        /// <summary>
        /// Holds only the pages on the current ReadBranchPageAdvance recursion chain, because each
        /// page is removed again on exit; two sibling subtrees that share a child therefore both
        /// still visit it.
        /// </summary>
        private readonly HashSet<int> m_setAdvancePath = new HashSet<int>();
        /// <summary>
        /// Recursion path of ReadBranchPage, kept the same way as m_setAdvancePath.
        /// </summary>
        private readonly HashSet<int> m_setBranchPath = new HashSet<int>();
        /// <summary>
        /// Recursion path of SearchLeafPage, kept the same way as m_setAdvancePath.
        /// </summary>
        private readonly HashSet<int> m_setSearchPath = new HashSet<int>();

        #region Constructor 

        internal B_PlusTree()
        {
           // File.Open throws here if the path is missing or unreadable; the constructor does not
           // catch, so no instance is created in that case. FileShare.Read lets other readers open
           // the file at the same time.
           m_objEdbBinReader = new BinaryReader( File.Open(EdbEngine.m_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read));
            boolLeafFound = false;
        }
        #endregion 

        #region Funtion which drives b_+_tree

        /// <summary>
        /// Returns leaf page numbers found by descending from the root, followed by those reached
        /// only through sibling links. Inner methods log and swallow their own errors, so a partial
        /// list can come back without any error reaching the caller.
        /// </summary>
        internal System.Collections.ArrayList TraverseBTree(int p_intRootId)
        {
            System.Collections.ArrayList objLeafPages = null;

            try
            {
                // A root that is already a leaf gives a one-element list; otherwise leaves come
                // back in the order their branch tags are read.
                objLeafPages = ReadBranchPageAdvance(p_intRootId);

                // Appends to the same list in place through the ref parameter, so objLeafPages
                // already holds the extended result afterwards.
                TraverseLinkList(ref objLeafPages);

            }
            catch (System.Exception objExp)
            {
                EdbEngine.m_objLogFile.Error(objExp.Message);
                EdbEngine.m_objLogFile.Error(objExp.StackTrace);
            }

            return objLeafPages;

        }
        #endregion

        //This function wont be called anywhere
        private ArrayList ReadParentOfLeaf(int p_intPage)
        {
            System.Collections.ArrayList arlChildeLeaf = null;

            // Starts at 1 because tag 0 is not a branch record; SearchLeafPage reads it as the
            // page's common key instead.
            int intParentCount = 1;
            int intReadBytes = 8; // Tag 1, counted from the end of the page body
            Int16 i16RecOff = 0;
            Int16 i16Size = 0;
            Int16 i16TagFlg = 0;
            byte[] btTag = new byte[4];

            try{
                arlChildeLeaf = new ArrayList();
                EdbPage ObjEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intPage);
                byte[] btPageBody = ObjEdbPage.pageBody;
                Stream objStream = new MemoryStream(btPageBody);
                BinaryReader objBrPageBody = new BinaryReader(objStream);

                // Reads tags 1 to TagMicFree - 1, each 4 bytes nearer the start of the body. With
                // TagMicFree = 4 the tags sit at body size minus 8, 12 and 16.
                while (intParentCount < ObjEdbPage.m_pgHead.TagMicFree)
                {
                    objBrPageBody.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - intReadBytes, SeekOrigin.Begin);
                    btTag = objBrPageBody.ReadBytes(4);

                    if (EdbTable.ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                    {
                        // A zero offset is rejected as well, which skips empty tags.
                        if (i16RecOff < EdbFileHeader.m_intPageSize && i16RecOff > 0)
                        {
                            BranchRecord objBrRec = GetBranchPageRecord(ref btPageBody, i16RecOff, ref i16TagFlg, i16Size);
                            EdbPage objChildPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objBrRec.m_intChildPgNo);

                            // Only children flagged as leaves are recorded; branch children are
                            // not descended into here.
                            if ((objChildPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                            {
                                arlChildeLeaf.Add(objBrRec.m_intChildPgNo);
                            }
                        }
                    }
                    intReadBytes += 4;
                    intParentCount++;
                }
            }
            catch (System.Exception Ob)
            {
            }

            // Any exception above leaves the list holding only the children gathered before it.
            return arlChildeLeaf;
        }

        #region To read branch pages recursively 
        /// <summary>
        /// Grows the list of page numbers along sibling links. For each entry it follows
        /// PreviousPageNumber back until it reaches 0 or a page already listed, appending each new
        /// page; the NextPageNumber chain is followed only from the entry that is last at that
        /// moment. Pages appended during the loop raise Count, so they are visited too. Example:
        /// [5] with page 5 having no previous page and next links 5 to 6 to 7 ends as [5, 6, 7].
        /// Returns true unless an exception was logged.
        /// </summary>
        internal bool TraverseLinkList(ref System.Collections.ArrayList p_objPglst)
        {
            bool blIsTravExec = false;
            try
            {
                // A null list is left untouched and still counts as a successful traversal.
                if (p_objPglst != null)
                {
                    for (int i = 0; i < p_objPglst.Count; i++)
                    {
                        // Entries must be boxed ints; any other type makes this cast throw, which
                        // is logged and returns false.
                        EdbPage ObjEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, (int)p_objPglst[i]);

                        // The Contains check stops the walk at a page that is already listed, and
                        // 0 marks the end of the chain.
                        while (!(p_objPglst.Contains(ObjEdbPage.m_pgHead.PreviousPageNumber)) && ObjEdbPage.m_pgHead.PreviousPageNumber != 0)
                        {
                            p_objPglst.Add(ObjEdbPage.m_pgHead.PreviousPageNumber);
                            ObjEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, ObjEdbPage.m_pgHead.PreviousPageNumber);
                        }

                        // True only for the entry that is last when it is reached, so the forward
                        // walk starts from the tail of the list.
                        if ((i + 1) == p_objPglst.Count)
                        {
                            ObjEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, (int)p_objPglst[i]);

                            while (!(p_objPglst.Contains(ObjEdbPage.m_pgHead.NextPageNumber)) && ObjEdbPage.m_pgHead.NextPageNumber != 0)
                            {
                                p_objPglst.Add(ObjEdbPage.m_pgHead.NextPageNumber);
                                ObjEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, ObjEdbPage.m_pgHead.NextPageNumber);
                            }
                        }

                    }
                }

                blIsTravExec = true;
            }
            catch (System.Exception Ob)
            {
                EdbEngine.m_objLogFile.Error(Ob.Message);
                EdbEngine.m_objLogFile.Error(Ob.StackTrace);
            }

            return blIsTravExec;

        }

        /// <summary>
        /// Depth-first walk that returns every leaf page below a node in tag order. A leaf node
        /// returns itself. For a branch node each branch record's child is loaded; a child flagged
        /// ROOT_PAGE or lacking LEAF is treated as a branch and walked recursively, otherwise it is
        /// added when LEAF_PAGE is set. A node already on the recursion path returns an empty list.
        /// </summary>
        private ArrayList ReadBranchPageAdvance(int p_intNodeId)
        {
            ArrayList Childs = null;
            int intLeafCount = 1;
            int intReadBytes = 8; // Tag 1, counted from the end of the page body
            Int16 i16RecOff = 0;
            Int16 i16Size = 0;
            Int16 i16TagFlg = 0;
            byte[] btTag = new byte[4];

            // HashSet.Add returns false when the node is already on the current path.
            if (!m_setAdvancePath.Add(p_intNodeId))
                return new ArrayList();

            try
            {
                Childs = new ArrayList();

                //--> Instantiate the Node page.
                EdbPage objEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intNodeId);
                byte[] pageBody = objEdbPage.pageBody;
                Stream objStream = new MemoryStream(pageBody);
                BinaryReader objBrPageBody = new BinaryReader(objStream);

                if ((objEdbPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                {
                    Childs.Add(p_intNodeId);
                }
                else
                {
                    // Starts at tag 1, 8 bytes from the end of the body, and steps 4 bytes per tag
                    // until TagMicFree is reached.
                    while (intLeafCount < objEdbPage.m_pgHead.TagMicFree)
                    {
                        objBrPageBody.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - intReadBytes, SeekOrigin.Begin);
                        btTag = objBrPageBody.ReadBytes(4);

                        if (EdbTable.ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                        {
                            // The record offset must point inside the page. Zero is also
                            // rejected, which skips empty tags.
                            if (i16RecOff < EdbFileHeader.m_intPageSize && i16RecOff > 0)
                            {
                                BranchRecord objBrRec = GetBranchPageRecord(ref pageBody, i16RecOff, ref i16TagFlg, i16Size);
                                EdbPage objChildPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objBrRec.m_intChildPgNo);
                                if ((objChildPage.m_pgHead.Flags & EdbPageType.ROOT_PAGE) == EdbPageType.ROOT_PAGE
                                     || (objChildPage.m_pgHead.Flags & EdbPageType.LEAF) != EdbPageType.LEAF)
                                {
                                    // Subtree results are appended as soon as each tag is read,
                                    // which keeps leaf order the same as tag order.
                                    ArrayList arlTemp = ReadBranchPageAdvance(objBrRec.m_intChildPgNo);
                                    Childs.AddRange(arlTemp);
                                }
                                else if ((objChildPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                                {
                                    Childs.Add(objBrRec.m_intChildPgNo);
                                }
                            }
                        }
                        // Both counters advance even when the tag or its offset is rejected, so a
                        // bad tag is skipped rather than read again.
                        intReadBytes += 4;
                        intLeafCount++;
                    }
                }
            }
            catch (System.Exception objExp)
            {
                EdbEngine.m_objLogFile.Error(objExp.Message);
                EdbEngine.m_objLogFile.Error(objExp.StackTrace);
            }
            // Runs after success and after a logged failure alike, since the catch does not
            // rethrow, so the path set never keeps a finished node.
            m_setAdvancePath.Remove(p_intNodeId);
            return Childs;
        }

        /// <summary>
        /// Descends only until the first leaf is reached, then collects that leaf and the pages
        /// after it along NextPageNumber links. Setting p_boolisUnwind tells every caller up the
        /// recursion to stop scanning its remaining tags, so the result starts at the first leaf
        /// reached and runs rightwards along the chain.
        /// </summary>
        private ArrayList ReadBranchPage(int p_intNodeId, ref bool p_boolisUnwind)
        {
            ArrayList Childs = null;

            int intLeafCount = 1;
            int intReadBytes = 8; // Tag 1, counted from the end of the page body
            Int16 i16RecOff = 0;
            Int16 i16Size = 0;
            Int16 i16TagFlg = 0;
            byte[] btTag = new byte[4];

            if (!m_setBranchPath.Add(p_intNodeId))
                return new ArrayList();

            try
            {

                Childs = new ArrayList();
                //--> Instantiate the Node page.
                EdbPage objEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intNodeId);
                byte[] pageBody = objEdbPage.pageBody;
                Stream sObjStream = new MemoryStream(pageBody);
                BinaryReader objBrPageBody = new BinaryReader(sObjStream);

                if ((objEdbPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                {
                    //--> Add to the list and unwind as the node is a child and not a branch.
                    Childs.Add(p_intNodeId);

                    objEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intNodeId);
                    HashSet<int> setLinkedPages = new HashSet<int> { p_intNodeId };
                    // The local set ends the walk on a circular chain, because Add returns false
                    // for a page seen before. Example: leaf 10 linking to 11, 11 to 12 and 12 to 0
                    // yields 10, 11, 12.
                    while (objEdbPage.m_pgHead.NextPageNumber != 0 && setLinkedPages.Add(objEdbPage.m_pgHead.NextPageNumber))
                    {
                        // The flag tested belongs to the page holding the link, so a next page is
                        // added when the page pointing to it is a leaf.
                        if ((objEdbPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                        {
                            Childs.Add(objEdbPage.m_pgHead.NextPageNumber);
                        }

                        objEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objEdbPage.m_pgHead.NextPageNumber);
                    }

                    p_boolisUnwind = true;
                }
                else
                {

                    while (intLeafCount < objEdbPage.m_pgHead.TagMicFree)
                    {
                        objBrPageBody.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - intReadBytes, SeekOrigin.Begin);
                        btTag = objBrPageBody.ReadBytes(4);

                        if (EdbTable.ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                        {
                            if (i16RecOff < EdbFileHeader.m_intPageSize && i16RecOff > 0)
                            {
                                BranchRecord objBrRec = GetBranchPageRecord(ref pageBody, i16RecOff, ref i16TagFlg, i16Size);
                                EdbPage objChildPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objBrRec.m_intChildPgNo);

                                if ((objChildPage.m_pgHead.Flags & EdbPageType.ROOT_PAGE) == EdbPageType.ROOT_PAGE || (objChildPage.m_pgHead.Flags & EdbPageType.LEAF) != EdbPageType.LEAF)
                                {
                                    ArrayList arlTemp = ReadBranchPage(objBrRec.m_intChildPgNo, ref p_boolisUnwind);
                                    Childs.AddRange(arlTemp);
                                    // Once a descendant reached a leaf and collected the chain,
                                    // the rest of this page's tags are not needed.
                                    if (p_boolisUnwind) 
                                        break;
                                }
                                else if ((objChildPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                                {
                                    Childs.Add(objBrRec.m_intChildPgNo);
                                    
                                    //to find all key-less leaf's child page numbers
                                    objChildPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objBrRec.m_intChildPgNo);
                                    EdbEngine.m_objLogFile.Debug("Child " + objBrRec.m_intChildPgNo);
                                    HashSet<int> setLinkedChildPages = new HashSet<int> { objBrRec.m_intChildPgNo };
                                    while (objChildPage.m_pgHead.NextPageNumber != 0 && setLinkedChildPages.Add(objChildPage.m_pgHead.NextPageNumber))
                                    {
                                        if ((objChildPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                                        {
                                            // Contains keeps pages that were already gathered from
                                            // appearing twice.
                                            if (!Childs.Contains(objChildPage.m_pgHead.NextPageNumber))
                                                Childs.Add(objChildPage.m_pgHead.NextPageNumber);
                                        }

                                        objChildPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objChildPage.m_pgHead.NextPageNumber);
                                    }

                                    // Stops here and signals the ancestors, since the chain from
                                    // this leaf already holds the leaves that follow it.
                                    p_boolisUnwind = true;
                                    break;

                                }
                            }
                        }
                        intReadBytes += 4;
                        intLeafCount++;
                    }

                }

            }
            catch (EdbException Ob)
            {
                EdbEngine.m_objLogFile.Error(Ob.Message + "at page : " + p_intNodeId);
                EdbEngine.m_objLogFile.Error(Ob.StackTrace.ToString());
            }
            catch (System.Exception Ob)
            {
                EdbEngine.m_objLogFile.Error("Error occurred while reading branch page : " + p_intNodeId);
                EdbEngine.m_objLogFile.Error(Ob.Message);
                EdbEngine.m_objLogFile.Error(Ob.StackTrace);
            }
            m_setBranchPath.Remove(p_intNodeId);
            return Childs;
        }

        /// <summary>
        /// Parses one branch record at p_intRecOffset: an optional common key size when SHRINK is
        /// set, then the local key size, the local key bytes and a 4-byte child page number. The
        /// local key is returned as uppercase hex with the dashes removed, so bytes 1A 05 become
        /// "1A05". Any read error is rethrown as EdbException carrying the offset.
        /// </summary>
        private BranchRecord GetBranchPageRecord(ref byte[] p_btPageBody, int p_intRecOffset, ref short p_i16TagFlg, short p_i16Size)
        {
            System.IO.Stream objPageBodyStream = null;
            System.IO.BinaryReader objPageBr = null;
            BranchRecord objBrchRecord = null;
            byte[] pbytLocalKey = null;

            try
            {
                objPageBodyStream = new System.IO.MemoryStream(p_btPageBody);
                objPageBr = new BinaryReader(objPageBodyStream);
                objBrchRecord = new BranchRecord();

                objPageBr.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin);

                // For these two page sizes the tag flag is taken from the first UInt16 of the
                // record, and the position is moved back so the same two bytes are read again as a
                // size below. The new flag is written back through the ref parameter for the
                // caller.
                if (EdbFileHeader.m_intPageSize == 32768 || EdbFileHeader.m_intPageSize == 16384)
                {
                    UInt16 ui16TagInfo = objPageBr.ReadUInt16();
                    p_i16TagFlg = Convert.ToInt16(EdbTable.GetPageTagFlag(ref ui16TagInfo));
                    objPageBr.BaseStream.Position -= 2;
                }

                if ((p_i16TagFlg & EdbPageTagFlag.SHRINK) == EdbPageTagFlag.SHRINK)
                {
                    // The masks strip flag bits that may share these 16 bits with the size.
                    objBrchRecord.m_ui16CommonPgKeySize = objPageBr.ReadUInt16();
                    //Common page key size may have flag info as starting bits.
                    objBrchRecord.m_ui16CommonPgKeySize = Convert.ToUInt16(objBrchRecord.m_ui16CommonPgKeySize & SizeMask.COMMON_PAGE_KEY_SIZE);
                }

                objBrchRecord.m_ui16LocalPgKeySz = objPageBr.ReadUInt16();
                // May have flag info as starting bits.
                objBrchRecord.m_ui16LocalPgKeySz = Convert.ToUInt16(objBrchRecord.m_ui16LocalPgKeySz & SizeMask.LOCAL_PAGE_KEY_SIZE);

                // If the stored size runs past the body, ReadBytes returns fewer bytes and the
                // ReadInt32 that follows throws, which surfaces as EdbException.
                pbytLocalKey = objPageBr.ReadBytes(objBrchRecord.m_ui16LocalPgKeySz);
                objBrchRecord.m_strLocalPgKey = BitConverter.ToString(pbytLocalKey);

                objBrchRecord.m_strLocalPgKey = objBrchRecord.m_strLocalPgKey.Replace("-", "");
                objBrchRecord.m_intChildPgNo = objPageBr.ReadInt32();
            }
            catch (System.Exception objExp)
            {
                throw new EdbException(EdbErrorCodes.UNABLE_TO_READ_BRANCH_PAGE_RECORD,
                "Error occurred while reading branch record offset : " + p_intRecOffset + Environment.NewLine + "Error: " + objExp.Message);
            }
            finally
            {
                objPageBr.Close();
            }


            return objBrchRecord;
        }

        /// <summary>
        /// Reads page p_intPgNum with the class reader, where page n starts at (n + 1) times the
        /// page size, so page 0 begins one page-size block into the file. The raw bytes are pinned
        /// so Marshal.PtrToStructure can copy them into an EdbPage. A failed read returns the
        /// default EdbPage created first.
        /// </summary>
        private EdbPage GetEdbPageInstance(int p_intPgNum)
        {

            EdbPage objEdbPage = new EdbPage();

            try
            {
                long lintFileWrkPos = (p_intPgNum + 1) * EdbFileHeader.m_intPageSize;
                m_objEdbBinReader.BaseStream.Seek(lintFileWrkPos, SeekOrigin.Begin);
                byte[] pageBuffer = m_objEdbBinReader.ReadBytes(EdbFileHeader.m_intPageSize);

                GCHandle pinnedPacket = GCHandle.Alloc(pageBuffer, GCHandleType.Pinned);

                objEdbPage = (EdbPage)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(EdbPage));

                pinnedPacket.Free();
            }
            catch (System.Exception objExp)
            {
            }
            finally
            {
                m_objEdbBinReader.Close();
            }

            return objEdbPage;

        }

        #endregion

        #region Function to search appropriate node for the key

        /// <summary>
        /// Descends from a branch page to the leaf whose key range should hold p_strSearchKey and
        /// returns that leaf's page number, or 0 when no record matches, on a logged error, or when
        /// the page is already on the search path. Tag 0 holds the common key of a non-root page;
        /// every later tag is a branch record whose full key is a prefix of the common key plus its
        /// local key. The first record whose full key sorts above the search key is followed.
        /// </summary>
        internal int SearchLeafPage(int p_intBranchPgNo, ref string p_strSearchKey)
        {

            int intLeafPage = 0;
            int intNodeCount = 0;
            EdbPage objEdbPage;
            // Starts at tag 0, the last 4 bytes of the page body.
            int pintBrnchPgReadBytes = 4; // Tag 0, counted from the end of the page body

            string pstrCommonKey = "";

            Int16 i16RecOff = 0;
            Int16 i16Size = 0;
            Int16 i16TagFlg = 0;

            byte[] btTag = new byte[4];

            if (!m_setSearchPath.Add(p_intBranchPgNo))
                return intLeafPage;

            try
            {
                objEdbPage = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intBranchPgNo);
                byte[] pageBody = objEdbPage.pageBody;

                Stream objStream = new MemoryStream(pageBody);
                BinaryReader objBrPageBody = new BinaryReader(objStream);

                EdbEngine.m_objLogFile.Debug("In Search Leaf " + objEdbPage.m_pgHead.TagMicFree);

                if ((objEdbPage.m_pgHead.Flags & EdbPageType.LEAF_PAGE) == EdbPageType.LEAF_PAGE)
                {
                    intLeafPage = p_intBranchPgNo;
                }
                else
                {
                    while (intNodeCount < objEdbPage.m_pgHead.TagMicFree)
                    {
                        objBrPageBody.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - pintBrnchPgReadBytes, SeekOrigin.Begin);

                        btTag = objBrPageBody.ReadBytes(4);

                        if (EdbTable.ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                        {
                            // Unlike the collecting walkers, an out-of-range offset ends the scan
                            // here instead of skipping the tag, and offset 0 is accepted.
                            if (i16RecOff < EdbFileHeader.m_intPageSize)
                            {

                                BranchRecord objBrRec = null;

                                if (intNodeCount == 0)
                                {
                                    
                                    // A root page's tag 0 is not read as a common key, so
                                    // pstrCommonKey stays empty there.
                                    if ((objEdbPage.m_pgHead.Flags & EdbPageType.ROOT_PAGE) != EdbPageType.ROOT_PAGE)
                                    {
                                        pstrCommonKey = GetCommonPageKey(ref pageBody, i16RecOff, i16TagFlg, i16Size);
                                    }
                                }
                                else
                                {

                                    string pstrCompCommonKey = "";

                                    // i16TagFlg is passed by ref, so for the page sizes handled
                                    // inside GetBranchPageRecord the SHRINK test below uses the
                                    // flag read from the record.
                                    objBrRec = GetBranchPageRecord(ref pageBody, i16RecOff, ref i16TagFlg, i16Size);
                                    // An empty local key on the last tag acts as a catch-all for
                                    // keys above every other record.
                                    if (objBrRec.m_strLocalPgKey == "" && intNodeCount == objEdbPage.m_pgHead.TagMicFree - 1)
                                    {
                                        //-->
                                        //-->  Exceptional situaion where in there is no Lo Or Hi key. 
                                        //-->  Here we have only Index String. Assume that this is the last node and
                                        //-->  go down the child.
                                        //-->
                                        EdbEngine.m_objLogFile.Debug("**************Key Less entry**********");
                                        intLeafPage = SearchLeafPage(objBrRec.m_intChildPgNo, ref p_strSearchKey);

                                        break;
                                    }
                                    else
                                    {
                                        //-->
                                        //--> Does it have a common page key.
                                        //-->
                                        if ((i16TagFlg & EdbPageTagFlag.SHRINK) == EdbPageTagFlag.SHRINK)
                                        {
                                            // The size counts bytes and each byte is two hex
                                            // digits. Example: common key "0A1B2C" with size 2
                                            // gives "0A1B"; with local key "33" the full key
                                            // becomes "0A1B33".
                                            pstrCompCommonKey = pstrCommonKey.Substring(0, (Convert.ToInt32(objBrRec.m_ui16CommonPgKeySize)) * 2);
                                        }

                                        pstrCompCommonKey = pstrCompCommonKey + objBrRec.m_strLocalPgKey;

                                        try
                                        {
                                            // True when the full record key is above the search
                                            // key. Only the first such record is followed, and the
                                            // tags after it are not read; a comparison error is
                                            // logged and the scan moves on to the next tag.
                                            if (IsSearchKeyGreaterThanLocalPageKey(p_strSearchKey, pstrCompCommonKey))
                                            {
                                                intLeafPage = SearchLeafPage(objBrRec.m_intChildPgNo, ref p_strSearchKey);
                                                break;
                                            }
                                        }
                                        catch (EdbException mEx)
                                        {
                                            EdbEngine.m_objLogFile.Error(mEx.m_strErrorMsg);
                                            EdbEngine.m_objLogFile.Error(mEx.StackTrace.ToString());
                                        }
                                    }
                                }
                            }
                            else
                                break;

                            // Counters advance only for tags that passed both checks, because
                            // every other path leaves the loop.
                            intNodeCount++;
                            pintBrnchPgReadBytes += 4;
                        }
                        else
                            break;
                    }//while
                }//else
            }
            catch (EdbException Ob)
            {
                EdbEngine.m_objLogFile.Error(Ob.m_uintErrorCode + " : " + Ob.m_strErrorMsg + " Page No :" + p_intBranchPgNo);
                EdbEngine.m_objLogFile.Error(Ob.Message);
                EdbEngine.m_objLogFile.Error(Ob.StackTrace.ToString());
            }
            catch (System.Exception Ob)
            {
                EdbEngine.m_objLogFile.Error(Ob.Message);
                EdbEngine.m_objLogFile.Error(Ob.StackTrace);
            }

            m_setSearchPath.Remove(p_intBranchPgNo);
            return intLeafPage;
        }

        /// <summary>
        /// Parses both hex strings as base-16 integers after padding them to equal length and
        /// returns true when the local key is above the index key. Example: index "1A05" against
        /// local "1A" compares 1A05 with 1A00 and returns false; index "1A" against local "1A00"
        /// becomes equal after padding and returns true. Equal keys of the same length return
        /// false.
        /// </summary>
        private bool IsSearchKeyGreaterThanLocalPageKey(string p_strIndexKey, string p_strLocalPgKey)
        {
            bool blsGreater = false;

            try
            {
                // Zeros are appended to the shorter key so both hex strings have equal length,
                // which makes the numeric comparison act like a byte-wise comparison. For example,
                // "1A" against "1A05" becomes "1A00" against "1A05".
                if(p_strLocalPgKey.Length < p_strIndexKey.Length)
                    while (p_strLocalPgKey.Length != p_strIndexKey.Length)
                    {
                        p_strLocalPgKey = p_strLocalPgKey + "0";
                    }
                // A padded search key that then equals the local key is still the smaller one,
                // as the local key only adds bytes.
                bool blIndexPadded = false;
                while (p_strIndexKey.Length < p_strLocalPgKey.Length)
                {
                    p_strIndexKey = p_strIndexKey + "0";
                    blIndexPadded = true;
                }

                // The parameters were reassigned during padding, so an error message shows the
                // padded forms of both keys.
                IntX iIndex = IntX.Parse(p_strIndexKey, 16);
                IntX ILocal = IntX.Parse(p_strLocalPgKey, 16);

                if (iIndex == ILocal)
                    EdbEngine.m_objLogFile.Debug("Keys are equal!!");


                if (ILocal > iIndex || (blIndexPadded && ILocal == iIndex))
                {
                    blsGreater = true;
                }
                else
                {
                    blsGreater = false;
                }

            }
            catch (System.Exception Ob)
            {
                throw new EdbException(EdbErrorCodes.UNABLE_TO_COMPARE_KEYS,
                         "Error occurred while comparing keys : Idx key - " + p_strIndexKey + " Local Key - " + p_strLocalPgKey
                         + Environment.NewLine + Ob.Message);
            }


            return blsGreater;

        }

        /// <summary>
        /// Reads p_i16Size bytes at p_intRecOffset and returns them as uppercase hex without
        /// dashes; bytes 0A 1B become "0A1B". A negative size or a bad offset is rethrown as
        /// EdbException.
        /// </summary>
        internal string GetCommonPageKey(ref byte[] p_btPageBody, int p_intRecOffset, short p_i16TagFlg, short p_i16Size)
        {
            System.IO.Stream objPageBodyStream = null;
            System.IO.BinaryReader objPageBr = null;
            string pstrCmnPgKey = null;
            byte[] pbytCommonKey = null;

            try
            {
                objPageBodyStream = new System.IO.MemoryStream(p_btPageBody);
                objPageBr = new BinaryReader(objPageBodyStream);

                objPageBr.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin);

                pbytCommonKey = objPageBr.ReadBytes(p_i16Size);
                pstrCmnPgKey = BitConverter.ToString(pbytCommonKey);
                pstrCmnPgKey = pstrCmnPgKey.Replace("-", "");
            }
            catch (System.Exception objExp)
            {
                throw new EdbException(EdbErrorCodes.UNABLE_TO_READ_COMMON_KEY,
                                         "Error occurred while reading common page key.");
            }
            finally
            {
                objPageBr.Close();
            }
            return pstrCmnPgKey;
        }
        #endregion
    
        /// <summary>
        /// Closes the reader opened in the constructor when the object is finalized.
        /// </summary>
        ~B_PlusTree()
        {
            if (m_objEdbBinReader != null)
            {
                m_objEdbBinReader.Close();
            }
        }

    }

    /// <summary>
    /// Carries a numeric code from EdbErrorCodes next to the message; the message also goes to the
    /// base constructor, so Message and m_strErrorMsg hold the same text.
    /// </summary>
    internal class EdbException : Exception
    {
        #region Member Variables
        
        internal uint m_uintErrorCode;
        internal string m_strErrorMsg;
        #endregion

        #region EdbException(uint p_intErrorCode, string p_strErrorMsg)
        /// <summary>
        /// Creates new EdbException instance
        /// </summary>
        /// <param name="p_intErrorCode">Error Code</param>
        /// <param name="p_strErrorMsg">Error Message corresponding to error code</param>
        public EdbException(uint p_intErrorCode, string p_strErrorMsg)
            : base(p_strErrorMsg)
        {
            m_uintErrorCode = p_intErrorCode;
            m_strErrorMsg = p_strErrorMsg;
        }
        #endregion
    }
}

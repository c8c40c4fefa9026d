/*
 * Merges the workspace definitions of one CUI tree list into another. For each workspace in the
 * destination list, the source list is searched by WorkspaceName.AbcText. A workspace missing from
 * the source is copied into the source's database. For a shared workspace, the toolbar, popup,
 * ESW, ribbon and toolbox trees are merged in the source so that entries only the destination had
 * are inserted there, and the merged trees are then copied back into the destination workspace.
 * The destination's workspace root and config root are then overwritten from the source, and the
 * source's myWorkspace flag is carried over; AnalyCuiTreeNode matches child nodes recursively by
 * key and DealNoDestNode performs each insertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelroVex.ManifestHandlers;

using ZcUd;

namespace WelroVex.Domian
{
    /// <summary>
    /// Holds only static routines and keeps no state between calls.
    /// </summary>
    class MergeWorkSpace
    {

        /// <summary>
        /// Both lists are changed: the source gains workspaces and tree entries that only the
        /// destination had, and the destination ends up with the source's workspace and config
        /// roots. Nothing happens unless both lists have a workspace root with non-null Workspaces.
        /// </summary>
        public static void AnalyWorkSpaceNode(CuiTreeNodeList m_srcCuiTreeNodeList, CuiTreeNodeList m_destCuiTreeNodeList)
        {
            if (m_srcCuiTreeNodeList.cui_WorkspaceRoot != null && m_srcCuiTreeNodeList.cui_WorkspaceRoot.Workspaces != null
                && m_destCuiTreeNodeList.cui_WorkspaceRoot != null && m_destCuiTreeNodeList.cui_WorkspaceRoot.Workspaces != null)
            {
                // Source config flagged myWorkspace, picked up while the inner loop scans the
                // source list. Only configs visited before a name match breaks that scan can be
                // picked, and the last one seen wins.
                WorkspaceConfig MyWorkspac = null;
                for (int j = 0; j < m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList.Count; j++)
                {
                    WorkspaceConfig wkConfig = m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList[j] as WorkspaceConfig;
                    // Entries that are not WorkspaceConfig, or that have no name, take no part in
                    // matching.
                    if (wkConfig == null || wkConfig.WorkspaceName == null) continue;

                    bool srcExits = false;
                    WorkspaceConfig tWorkspaceConfig = null;
                    for (int m = 0; m < m_srcCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList.Count; m++)
                    {
                        tWorkspaceConfig = m_srcCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList[m] as WorkspaceConfig;
                        if (tWorkspaceConfig == null || tWorkspaceConfig.WorkspaceName == null) continue;
                        if (tWorkspaceConfig.myWorkspace) MyWorkspac = tWorkspaceConfig;

                        // Workspaces are matched only by WorkspaceName.AbcText. On a match,
                        // tWorkspaceConfig keeps the matching source config for the else branch
                        // below.
                        if (wkConfig.WorkspaceName.AbcText == tWorkspaceConfig.WorkspaceName.AbcText)
                        {
                            srcExits = true;
                            break;
                        }
                    }

                    if (!srcExits)
                    {
                        //众源工作空间
                        string oldWorkspaceUid = wkConfig.WorkspaceName.Value;

                        // The copy is built against the source database, so a workspace only the
                        // destination had is added to the source side; it reaches the destination
                        // again through the root copies after the loop.
                        WorkspaceConfig newConfig = new WorkspaceConfig(m_srcCuiTreeNodeList.cui_WorkspaceRoot.Database);
                        newConfig.copyFrom(wkConfig, true);

                        // The Workspace itself is looked up by name in the destination config's
                        // database; if none exists, neither the config nor a workspace is added.
                        Workspace newWorkspace = wkConfig.Database.GetWorkspace(newConfig.WorkspaceName.AbcText);

                        if (newWorkspace != null)
                        {
                            Workspace addwspace = new Workspace(m_srcCuiTreeNodeList.cui_WorkspaceRoot.Database);
                            addwspace.copyFrom(newWorkspace, true);
                            newConfig.Database.WorkspaceRoot.AddSubElement(addwspace, -1);
                            newConfig.Database.WorkspaceRoot.WorkspaceConfigRoot.AddSubElement(newConfig, -1);
                        }
                    }
                    else
                    {
                        // tWspace is the source's workspace and thisWspace is the destination's
                        // workspace of the same name.
                        Workspace tWspace = tWorkspaceConfig.Database.GetWorkspace(tWorkspaceConfig.WorkspaceName.AbcText);
                        Workspace thisWspace = wkConfig.Database.GetWorkspace(tWorkspaceConfig.WorkspaceName.AbcText);
                        // The quick access toolbar is not merged item by item: the source's
                        // replaces the destination's, and only when the source's has at least one
                        // entry.
                        if (tWspace.WSQuickAccessToolbarRoot != null
                            && tWspace.WSQuickAccessToolbarRoot.SubNodeCount > 0)
                        {
                            thisWspace.WSQuickAccessToolbarRoot.copyFrom(tWspace.WSQuickAccessToolbarRoot, true);
                        }

                        // Roles are swapped here: the destination's tree goes in as srcNode and
                        // the source's as destNode. AnalyCuiTreeNode therefore inserts into the
                        // source tree whatever only the destination held, and the copyFrom that
                        // follows writes that merged tree back into the destination.
                        CuiTreeNodeInfo tTempNodeData = new CuiTreeNodeInfo();
                        tTempNodeData.srcNode = thisWspace.WSToolBarRoot;
                        tTempNodeData.destNode = tWspace.WSToolBarRoot;
                        AnalyCuiTreeNode(tTempNodeData, null, null, false);
                        thisWspace.WSToolBarRoot.copyFrom(tWspace.WSToolBarRoot, true);

                        tTempNodeData = new CuiTreeNodeInfo();
                        tTempNodeData.srcNode = thisWspace.WSPopRoot;
                        tTempNodeData.destNode = tWspace.WSPopRoot;
                        AnalyCuiTreeNode(tTempNodeData, null, null, false);
                        thisWspace.WSPopRoot.copyFrom(tWspace.WSPopRoot, true);

                        tTempNodeData = new CuiTreeNodeInfo();
                        tTempNodeData.srcNode = thisWspace.WSESWRoot;
                        tTempNodeData.destNode = tWspace.WSESWRoot;
                        AnalyCuiTreeNode(tTempNodeData, null, null, false);
                        thisWspace.WSESWRoot.copyFrom(tWspace.WSESWRoot, true);

                        tTempNodeData = new CuiTreeNodeInfo();
                        // The ribbon is merged only when the source has one; the toolbox only when
                        // both sides have one.
                        if (tWspace.RibbonRoot != null)
                        {
                            tTempNodeData.srcNode = thisWspace.RibbonRoot;
                            tTempNodeData.destNode = tWspace.RibbonRoot;
                            AnalyCuiTreeNode(tTempNodeData, null, null, false);
                            thisWspace.RibbonRoot.copyFrom(tWspace.RibbonRoot, true);
                        }
                        //添加Dock Bars；
                        if (tWspace.WSToolboxRoot != null && thisWspace.WSToolboxRoot != null)
                        {
                            tTempNodeData = new CuiTreeNodeInfo();
                            tTempNodeData.srcNode = thisWspace.WSToolboxRoot;
                            tTempNodeData.destNode = tWspace.WSToolboxRoot;
                            AnalyCuiTreeNode(tTempNodeData, null, null, false);
                            thisWspace.WSToolboxRoot.copyFrom(tWspace.WSToolboxRoot, true);
                        }
                    }
                }

                // Runs after the per-workspace loop, so the workspaces just added to the source
                // are part of what the destination receives.
                m_destCuiTreeNodeList.cui_WorkspaceRoot.copyFrom(m_srcCuiTreeNodeList.cui_WorkspaceRoot, true);
                m_destCuiTreeNodeList.cui_WorkspaceRoot.WorkspaceConfigRoot.copyFrom(m_srcCuiTreeNodeList.cui_WorkspaceRoot.WorkspaceConfigRoot, true);

                // Leaves the matching destination config as the only one flagged myWorkspace;
                // ChangeModifiedRev is called only on configs whose flag actually changes.
                // Example: the source flags B and the destination flags A, so A is cleared, B is
                // set and other configs are untouched.
                if (MyWorkspac != null)
                {
                    for (int j = 0; j < m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList.Count; j++)
                    {
                        WorkspaceConfig wkConfig = m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList[j] as WorkspaceConfig;
                        if (wkConfig == null || wkConfig.WorkspaceName == null) continue;
                        if (wkConfig.WorkspaceName.AbcText == MyWorkspac.WorkspaceName.AbcText)
                        {
                            if (!wkConfig.myWorkspace)
                            {
                                wkConfig.myWorkspace = true;
                                wkConfig.ChangeModifiedRev(true);
                            }
                        }
                        else
                        {
                            if (wkConfig.myWorkspace)
                            {
                                wkConfig.myWorkspace = false;
                                wkConfig.ChangeModifiedRev(true);
                            }
                        }
                    }
                }
            }
        }


        //解析菜单栏
        private static void AnalyCuiTreeNode(CuiTreeNodeInfo node, ICuiTreeNode srcParentCuiTreeNode, ICuiTreeNode destParentCuiTreeNode, bool bIsMargeWorkspace = false)
        {
            // Recursively merges srcNode's children into destNode. A child with no counterpart on
            // the destination side is inserted under the destination parent, and children found on
            // both sides are walked further. Returns at once when both sides are null. The parent
            // arguments are the nodes whose children node.srcNode and node.destNode are; the top
            // call passes null for both, so a root is never inserted itself. bIsMargeWorkspace is
            // only passed along.
            if (node.srcNode == null && node.destNode == null) return;
            CuiObject srcCuiObject = node.srcNode as CuiObject;
            CuiObject destCuiObject = node.destNode as CuiObject;
            CuiObject srcParentCuiObject = srcParentCuiTreeNode as CuiObject;
            CuiObject destParentCuiObject = destParentCuiTreeNode as CuiObject;

            //目标菜单不存在则增加
            if (node.destNode == null && srcCuiObject != null)
            {
                // Inserts the whole source object, subnodes included, under the destination
                // parent. Its children then get entries with no destination node and a null
                // destination parent, so the deeper calls insert nothing more.
                DealNoDestNode(srcCuiObject, destParentCuiObject, node.destNextNode as CuiObject, bIsMargeWorkspace);
            }

            //获取子菜单
            Dictionary<string, CuiTreeNodeInfo> subCuiTreeNodeDictionary = new Dictionary<string, CuiTreeNodeInfo>();
            //获取原子菜单
            if (node.srcNode != null && node.srcNode.HasSubNode)
            {
                // Collects the source children; the first occurrence of a key wins, and srcIndex
                // records its position so inserts can be ordered later.
                for (int i = 0; i < node.srcNode.SubNodeList.Count; i++)
                {
                    ICuiTreeNode sub = node.srcNode.SubNodeList[i];
                    if (sub != null && sub is CuiObject)
                    {
                        CuiTreeNodeInfo temp = new CuiTreeNodeInfo();
                        temp.srcIndex = i;
                        temp.srcNode = sub;
                        CuiObject n = sub as CuiObject;
                        // The key is UID, else Name, replaced by the type's own id (ToolbarId,
                        // pUID, ClassName, TabId or PanelId) when that id is non-empty. The same
                        // rule is applied to destination children, so both sides meet on one key.
                        string nodeKey = n.UID;
                        if (nodeKey == null) nodeKey = n.Name;
                        if (n is WSQuickAccessToolbarReference)
                        {
                            WSQuickAccessToolbarReference wsNode = n as WSQuickAccessToolbarReference;
                            if (!string.IsNullOrEmpty(wsNode?.ToolbarId))
                            {
                                nodeKey = wsNode.ToolbarId;
                            }
                        }
                        else if (n is WSToolBar)
                        {
                            WSToolBar wsNode = n as WSToolBar;
                            if (!string.IsNullOrEmpty(wsNode?.pUID))
                            {
                                nodeKey = wsNode.pUID;
                            }
                        }
                        else if (n is WSPop)
                        {
                            WSPop wsNode = n as WSPop;
                            if (!string.IsNullOrEmpty(wsNode?.pUID))
                            {
                                nodeKey = wsNode.pUID;
                            }
                        }
                        else if (n is WSESW)
                        {
                            WSESW wsNode = n as WSESW;
                            if (!string.IsNullOrEmpty(wsNode?.ClassName))
                            {
                                nodeKey = wsNode.ClassName;
                            }
                        }
                        else if (n is WSRibbonTabSourceReference)
                        {
                            WSRibbonTabSourceReference wsNode = n as WSRibbonTabSourceReference;
                            if (!string.IsNullOrEmpty(wsNode?.TabId))
                            {
                                nodeKey = wsNode.TabId;
                            }
                        }
                        else if (n is WSRibbonPanelSourceReference)
                        {
                            WSRibbonPanelSourceReference wsNode = n as WSRibbonPanelSourceReference;
                            if (!string.IsNullOrEmpty(wsNode?.PanelId))
                            {
                                nodeKey = wsNode.PanelId;
                            }
                        }
                        // Children with no key at all are left out of the merge.
                        if (nodeKey == null) continue;
                        if (!subCuiTreeNodeDictionary.ContainsKey(nodeKey))
                            subCuiTreeNodeDictionary.Add(nodeKey, temp);
                    }
                }
            }

            //获取目标菜单
            if (node.destNode != null && node.destNode.HasSubNode)
            {
                for (int i = 0; i < node.destNode.SubNodeList.Count; i++)
                {
                    ICuiTreeNode tempDestNode = node.destNode.SubNodeList[i];
                    if (tempDestNode != null && tempDestNode is CuiObject)
                    {
                        // Next sibling in the destination list, kept for destination-only entries;
                        // it is null when this child is the last one.
                        int tempNextIndex = i + 1;
                        ICuiTreeNode tempDestNextNode = null;
                        if (tempNextIndex < node.destNode.SubNodeList.Count)
                        {
                            tempDestNextNode = node.destNode.SubNodeList[tempNextIndex];
                        }

                        //说明已存在该菜单
                        CuiObject n = tempDestNode as CuiObject;
                        string nodeKey = n.UID;
                        if (nodeKey == null) nodeKey = n.Name;
                        if (n is WSQuickAccessToolbarReference)
                        {
                            WSQuickAccessToolbarReference wsNode = n as WSQuickAccessToolbarReference;
                            if (!string.IsNullOrEmpty(wsNode?.ToolbarId))
                            {
                                nodeKey = wsNode.ToolbarId;
                            }
                        }
                        else if (n is WSToolBar)
                        {
                            WSToolBar wsNode = n as WSToolBar;
                            if (!string.IsNullOrEmpty(wsNode?.pUID))
                            {
                                nodeKey = wsNode.pUID;
                            }
                        }
                        else if (n is WSPop)
                        {
                            WSPop wsNode = n as WSPop;
                            if (!string.IsNullOrEmpty(wsNode?.pUID))
                            {
                                nodeKey = wsNode.pUID;
                            }
                        }
                        else if (n is WSESW)
                        {
                            WSESW wsNode = n as WSESW;
                            if (!string.IsNullOrEmpty(wsNode?.ClassName))
                            {
                                nodeKey = wsNode.ClassName;
                            }
                        }
                        else if (n is WSRibbonTabSourceReference)
                        {
                            WSRibbonTabSourceReference wsNode = n as WSRibbonTabSourceReference;
                            if (!string.IsNullOrEmpty(wsNode?.TabId))
                            {
                                nodeKey = wsNode.TabId;
                            }
                        }
                        else if (n is WSRibbonPanelSourceReference)
                        {
                            WSRibbonPanelSourceReference wsNode = n as WSRibbonPanelSourceReference;
                            if (!string.IsNullOrEmpty(wsNode?.PanelId))
                            {
                                nodeKey = wsNode.PanelId;
                            }
                        }
                        if (nodeKey == null) continue;
                        // A destination child with the same key as a source child completes that
                        // source entry, so the pair is walked recursively instead of being
                        // inserted.
                        if (subCuiTreeNodeDictionary.ContainsKey(nodeKey))
                        {
                            subCuiTreeNodeDictionary[nodeKey].destNode = tempDestNode;
                        }
                        else
                        {
                            //不在源菜单中
                            CuiTreeNodeInfo temp = new CuiTreeNodeInfo();
                            // Destination-only entries already have a destination node, so
                            // DealNoDestNode is never reached for them and they stay as they are.
                            temp.destNextNode = tempDestNextNode;
                            temp.destNode = tempDestNode;
                            subCuiTreeNodeDictionary.Add(nodeKey, temp);
                        }
                    }
                }
            }

            // At this point each entry is one of three kinds: source-only entries (destNode null)
            // need an insertion anchor, matched pairs recurse, and destination-only entries
            // recurse over their own children only.
            foreach (CuiTreeNodeInfo subCuiTreeNode in subCuiTreeNodeDictionary.Values)
            {
                if (subCuiTreeNode.destNode == null)
                {
                    // The anchor is the destination node of the matched entry with the smallest
                    // srcIndex above this entry's own. Example: the source has children A(0),
                    // B(1), C(2) and the destination holds A and C. For B the only candidate is C,
                    // so C's destination node is passed as the next node for B's insert. If no
                    // later matched entry exists, the anchor stays null.
                    int tempSrcIndex = -1;
                    ICuiTreeNode tmpDestNextNode = null;
                    foreach (CuiTreeNodeInfo subDestCuiTreeNode in subCuiTreeNodeDictionary.Values)
                    {
                        //取目标排序位子次序比原位子大的
                        if (subDestCuiTreeNode.destNode != null && subDestCuiTreeNode.srcIndex > subCuiTreeNode.srcIndex)
                        {
                            if (tempSrcIndex == -1 || subDestCuiTreeNode.srcIndex < tempSrcIndex)
                            {
                                tempSrcIndex = subDestCuiTreeNode.srcIndex;
                                tmpDestNextNode = subDestCuiTreeNode.destNode;
                            }
                        }
                    }
                    subCuiTreeNode.destNextNode = tmpDestNextNode;
                }
                // The current nodes become the parents for the child's call, which is how
                // DealNoDestNode learns where to insert.
                AnalyCuiTreeNode(subCuiTreeNode, node.srcNode, node.destNode, bIsMargeWorkspace);
            }
        }

        //处理加不进去的点
        static void DealNoDestNode(CuiObject cuiSrcObject, CuiObject destPObject, CuiObject destNextObject, bool bIsMargeWorkspace = false)
        {
            //获取源对象
            if (destPObject != null)
            {
                //是否能插入该对象
                if (destPObject.canInsertCuiObject(cuiSrcObject, true))
                {
                    // Does nothing without a destination parent or when canInsertCuiObject refuses
                    // the object. The object is rebound to the parent's database before insertion.
                    // Afterwards the object, its subnodes and the parent are all marked modified.
                    cuiSrcObject.Database = destPObject.Database;
                    destPObject.insertCuiObject(destNextObject, cuiSrcObject, false, true, CuiMenuCmdOp.M_ADD);
                    cuiSrcObject.ChangeModifiedRev(true);
                    cuiSrcObject.ChangeSubNodesModifiedRev(true);
                    destPObject.ChangeModifiedRev(true);
                }
            }
        }
    }
}

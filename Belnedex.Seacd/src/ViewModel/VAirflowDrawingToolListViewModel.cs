/*
 * Builds the two lists of the airflow drawing tool panel and turns a chosen node into paste
 * settings held on VAirflowDrawing's static properties. Initialize fills the shape list once: a
 * line node, then one node for each GarariTypes value other than None. Update rebuilds the list of
 * systems and rooms from the current project. SelectPasteShape sets the paste state according to
 * the node's type, and UnselectPasteShape clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気エアフロー図の作図ツール一覧（図形と、配置する系統・室）の ViewModel
    /// </summary>
    public class VAirflowDrawingToolListViewModel : ViewModelBase
    {
        /// <summary>図形（フロー線・ガラリ）</summary>
        public IList<VAirflowToolTreeNodeBase> ShapeTreeNodes { get; private set; } = new List<VAirflowToolTreeNodeBase>();

        /// <summary>配置する系統と室</summary>
        public IList<VAirflowToolTreeNodeBase> RoomTreeNodes { get; private set; } = new List<VAirflowToolTreeNodeBase>();

        /// <summary>
        /// 図形の一覧を作ります。
        /// </summary>
        public void Initialize()
        {
            var shapes = new List<VAirflowToolTreeNodeBase> { new VAirflowLineTreeNode() };
            // Enum.GetValues yields every defined value, so a new GarariTypes member appears here
            // without other changes.
            foreach (Garari.GarariTypes garariType in Enum.GetValues(typeof(Garari.GarariTypes)))
            {
                if (garariType != Garari.GarariTypes.None)
                {
                    shapes.Add(new VAirflowToolTreeNode(garariType));
                }
            }
            // The list is replaced as a whole; this method raises no property change itself.
            ShapeTreeNodes = shapes;
        }

        /// <summary>
        /// 案件の換気系統と、換気する室の一覧を作り直します。
        /// </summary>
        public override void Update()
        {
            var nodes = new List<VAirflowToolTreeNodeBase>();
            // Without a current project, RoomTreeNodes becomes an empty list.
            if (Project.IsCurrent)
            {
                Project project = Project.Current;
                // Systems are added before rooms, so they come first in the list; each system is
                // labelled with its AppNumber.
                nodes.AddRange(project.VContainer.Systems.Select(system => new VAirflowUnitTreeNode(system.AppNumber, system)));
                // Rooms whose VentilationType is 自然換気 are left out, so they cannot be placed.
                nodes.AddRange(project.RoomContainer.Items
                    .Where(room => room.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気)
                    .Select(room => new VAirflowRoomTreeNode(room.Name, room)));
            }
            RoomTreeNodes = nodes;
        }

        /// <summary>
        /// ノードの図形を貼り付ける図形にします（図面でクリック・ドロップした位置に置かれる）。
        /// </summary>
        public void SelectPasteShape(object node)
        {
            // Any other object, including null, matches no case and leaves the paste state
            // unchanged. A line node sets only IsPasteLine; the other cases set PasteNodeType
            // together with the garari type, system Uid or room Uid that goes with it.
            switch (node)
            {
                case VAirflowLineTreeNode _:
                    VAirflowDrawing.IsPasteLine = true;
                    break;
                case VAirflowToolTreeNode tool:
                    VAirflowDrawing.PasteNodeType = VAirflowNode.NodeTypes.換気口;
                    VAirflowDrawing.PasteGarariType = tool.GarariType;
                    break;
                case VAirflowUnitTreeNode unit:
                    VAirflowDrawing.PasteNodeType = unit.NodeType;
                    VAirflowDrawing.PasteSystemUid = unit.System.Uid;
                    break;
                case VAirflowRoomTreeNode room:
                    VAirflowDrawing.PasteNodeType = VAirflowNode.NodeTypes.室;
                    VAirflowDrawing.PasteRoomUid = room.Room.Uid;
                    break;
            }
        }

        /// <summary>
        /// 貼り付ける図形の選択をやめます。
        /// </summary>
        /// <returns>選択していた図形があったとき true</returns>
        public bool UnselectPasteShape()
        {
            // The previous state is returned so that the caller can tell whether anything was
            // actually deselected.
            bool wasSelected = VAirflowDrawing.IsPasteShape;
            VAirflowDrawing.IsPasteShape = false;
            return wasSelected;
        }
    }
}

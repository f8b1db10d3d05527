using System;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.DrawingObjects
{
    /// <summary>
    /// The ventilation diagram (VDiagramDrawing.DrawDiagram) of a small project, made the way its
    /// CAD preview makes it (VDiagramOutputLayoutViewModel.Update). The diagram reads the Ver1.0
    /// ventilation lists (VContainer.Groups / Rooms / Ducts), which only an old project file fills
    /// (a new project holds them empty); they are filled here as such a file fills them, with a
    /// floor group (Uid = the floor's) and one row per room.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class DiagramPageTests
    {
#pragma warning disable CS0618 // VRoom is kept for Ver1.0 files
        [Fact]
        public void VDiagram_DrawsEachRoomAsABoxWithItsNameUnderTheFloorName()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                project.ViewCache.ClearCache(project);
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                project.VContainer.Groups.Add(new VGroup { Uid = floor.Uid, Name = floor.Name });
                foreach (var (name, volume) in new[] { ("事務室", 300m), ("倉庫", 60m) })
                {
                    var room = Room.CreateRoom(project.RoomContainer.Items.Count);
                    room.Name = name;
                    room.FloorUid = floor.Uid;
                    room.IsAirCondition = name == "事務室";
                    room.Ventilation.NecessaryVentilationVolume = volume;
                    project.RoomContainer.Items.Add(room);
                    project.VContainer.Rooms.Add(new VRoom { Uid = room.Uid, RoomUid = room.Uid, GroupUid = floor.Uid });
                }

                var viewModel = new VDiagramOutputLayoutViewModel();
                viewModel.Update();
                var page = Assert.Single(project.ViewCache.VLayoutPageInfos).Page;

                var texts = page.Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Layer.Text + ":" + text.Text).ToList();
                // Each room's name with its necessary volume, and its floor, on the room-text layer.
                Assert.Contains("ME-RM:事務室" + Environment.NewLine + "300m³/h", texts);
                Assert.Contains("ME-RM:倉庫" + Environment.NewLine + "60m³/h", texts);
                Assert.Contains("ME-RM:空調室", texts);
                Assert.Contains("ME-RM:非空調室", texts);
                Assert.Equal(2, texts.Count(text => text == "ME-RM:2F"));
                // The floor group's name, once, on the title layer.
                Assert.Single(texts, "ZZ-TIT:2F");

                // The rooms stacked from the top: 事務室 above 倉庫, each 30 × 16, on the building layer.
                var boxes = page.Shapes.Cast<SdoShape>().Where(shape => shape.Layer.Text == "Z-BLD").Select(shape => shape.RectRegion).ToList();
                Assert.Equal(2, boxes.Count);
                Assert.Equal(30, boxes[0].Width, 6);
                Assert.Equal(16, boxes[0].Height, 6);
                Assert.Equal(boxes[0].X1, boxes[1].X1, 6);
                Assert.Equal(boxes[0].Y1, boxes[1].Y2, 6);
                // The floor lines (dashed, on the title layer) run along the top and the bottom of the stack.
                var lines = page.Shapes.Cast<SdoShape>().OfType<SdoLineShape>().Where(line => line.Layer.Text == "ZZ-TIT").Select(line => line.RectRegion).ToList();
                Assert.Equal(2, lines.Count);
                Assert.Contains(lines, line => Math.Abs(line.Y1 - boxes[0].Y2) < 1e-6 && line.Width > 30);
                Assert.Contains(lines, line => Math.Abs(line.Y1 - boxes[1].Y1) < 1e-6 && line.Width > 30);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
#pragma warning restore CS0618
    }
}

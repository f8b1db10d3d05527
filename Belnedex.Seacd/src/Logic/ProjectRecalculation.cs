/*
 * Fills in derived values that a loaded project left unset, and leaves values already present
 * untouched. Execute first refreshes the outdoor condition for projects with no program version or
 * version 0.0.0.0. It then walks every room, filling volume and people count. For air-conditioned
 * rooms it also fills the summer and winter indoor air values, lighting power and load, and draft
 * wind volumes. Each Calc call runs only when its target is null and the inputs it checks have
 * values.
 */
namespace Belnedex.Seacd.Logic;

using System;
using System.Linq;
using Belnedex.Seacd.Model;
using Belnedex.CommonEntity;

public class ProjectRecalculation
{
    /// <summary>
    /// Always returns true; no step reports failure through the result.
    /// </summary>
    public bool Execute(Project project)
    {
        this.OutdoorConditionRecalculation(project);

        foreach (var room in project.RoomContainer.Items)
        {
            if (!room.Volume.HasValue)
            {
                room.CalcVolume();
            }

            if (!room.Ventilation.PeopleCount.HasValue)
            {
                room.Ventilation.CalcPeopleCount();
            }

            // Rooms that are not air-conditioned get only volume and people count.
            if (room.IsAirCondition)
            {
                var airTemperature = room.IndoorCondition.Summer;
                // WB, H and X are derived only when both DB and RH are set; a season missing
                // either keeps its nulls.
                if (airTemperature.DB.HasValue)
                {
                    if (airTemperature.RH.HasValue)
                    {
                        if (!airTemperature.WB.HasValue)
                        {
                            airTemperature.CalcWB();
                        }
                        if (!airTemperature.H.HasValue)
                        {
                            airTemperature.CalcH();
                        }
                        if (!airTemperature.X.HasValue)
                        {
                            airTemperature.CalcX();
                        }
                    }
                }

                airTemperature = room.IndoorCondition.Winter;
                if (airTemperature.DB.HasValue)
                {
                    if (airTemperature.RH.HasValue)
                    {
                        if (!airTemperature.WB.HasValue)
                        {
                            airTemperature.CalcWB();
                        }
                        if (!airTemperature.H.HasValue)
                        {
                            airTemperature.CalcH();
                        }
                        if (!airTemperature.X.HasValue)
                        {
                            airTemperature.CalcX();
                        }
                    }
                }

                // Power is computed only when all four inputs below are set, so one missing input
                // leaves it null.
                if (!room.Lighting.Power.HasValue)
                {
                    if (room.Lighting.StandardIllumination.HasValue)
                    {
                        if (room.Lighting.StandardPower.HasValue)
                        {
                            if (room.Lighting.Illumination.HasValue)
                            {
                                if (room.Lighting.AppRevise.HasValue)
                                {
                                    room.Lighting.CalcPower();
                                }
                            }
                        }
                    }
                }

                // This step runs after the power step so a freshly computed Power is used here. An
                // illumination-based load takes priority over the per-fixture path, which needs
                // both OnePower and Count.
                if (!room.Lighting.PowerTotal.HasValue)
                {
                    if (room.Lighting.Power.HasValue)
                    {
                        room.Lighting.CalcLightLoadByIllumination();
                    }
                    else if (room.Lighting.OnePower.HasValue)
                    {
                        if (room.Lighting.Count.HasValue)
                        {
                            room.Lighting.CalcLightLoadByPowerConsumption();
                        }
                    }
                }

                if (!room.Draft.WindVolumeCooling.HasValue)
                {
                    room.Draft.CalcWindVolumeCooling();
                }

                if (!room.Draft.WindVolumeHeating.HasValue)
                {
                    room.Draft.CalcWindVolumeHeating();
                }
            }
        }
        return true;
    }

    private void OutdoorConditionRecalculation(Project project)
    {
        if (project.Information.ProgramVersion == null ||
            project.Information.ProgramVersion <= new Version(0, 0, 0, 0))
        {
            var number = project.BuildingInfo.OutdoorCondition.Number;
            // Numbers outside 1 to 80, such as 0 or 81, skip the lookup entirely.
            if (number >= 1 && number <= 80)
            {
                var master = project.BuildingInfo.OutdoorConditionMasterContainer
                    .Items.FirstOrDefault(i => i.Number == number);
                // If no master entry has that number, the current condition is kept.
                if (master != null)
                {
                    // Only the deep clone runs while recording is paused; the assignment comes
                    // after ResumeRecord.
                    Project.PauseRecord();
                    var newCondition = master.DeepClone<OutdoorConditionMaster>();
                    Project.ResumeRecord();
                    // The project gets its own copy, so the master entry is not shared with it.
                    project.BuildingInfo.OutdoorCondition = newCondition;
                }
            }
        }
    }
}

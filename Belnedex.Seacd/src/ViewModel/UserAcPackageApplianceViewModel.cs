/*
 * Registers sets of a package air conditioner's outdoor and indoor units, edited in a dialog, into
 * the user equipment maker of the master data. The constructor takes default names from the
 * selected appliances. OK is enabled only when there is at least one set and all three names are
 * non-blank. OkExecute finds or creates the maker, calls Register, stamps the format version and
 * writes the maker as JSON. Register reuses or creates the catalog, its entity and the two groups,
 * then adds cloned specs and one AcSetCombination per set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using AcPackageSetData = Belnedex.Seacd.ViewModel.UserEqTools.AcPackageSetData;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ユーザー機器パッケージ型空調機器 ViewModel。
    /// 室外機と室内機の組（セット）を、機器編成名称（カタログ）・室外機の型式・室内機の型式の下にユーザー機器メーカーへ登録する。
    /// </summary>
    public class UserAcPackageApplianceViewModel : ViewModelBase
    {
        /// <summary>
        /// パッケージ型空調機器のカタログとエンティティの Tag
        /// </summary>
        private const string PackageTypeTag = "空調機器パッケージ型";

        /// <summary>
        /// The selected units. Only SelectionInfo.Group is read from them: for the default names
        /// here, and for the category, capacity type and location type of any group that Register
        /// has to create.
        /// </summary>
        private readonly ApplianceInfo outdoorApplianceInfo;
        private readonly ApplianceInfo indoorApplianceInfo;

        /// <param name="outdoorApplianceInfo">選択した室外機（null 可）</param>
        /// <param name="indoorApplianceInfo">選択した室内機（null 可）</param>
        /// <param name="acPackageSetDatas">登録する室外機と室内機の組（null 可）</param>
        public UserAcPackageApplianceViewModel(ApplianceInfo outdoorApplianceInfo, ApplianceInfo indoorApplianceInfo, IList<AcPackageSetData> acPackageSetDatas)
        {
            this.outdoorApplianceInfo = outdoorApplianceInfo;
            this.indoorApplianceInfo = indoorApplianceInfo;
            // A null list becomes an empty one, so SetDatas is never null; OkCanExecute's Any() is
            // then false and OK stays disabled.
            this.SetDatas = acPackageSetDatas ?? new List<AcPackageSetData>();

            // The fallback names apply when no outdoor or indoor appliance (or no group) was
            // passed in.
            this.EqTypeName = outdoorApplianceInfo?.SelectionInfo?.CatalogEqTypeName ?? "パッケージ型空調機器";
            // The same trimmed, space-joined form that FindOrAddGroup compares against, so an
            // unedited name can find a group with that combined name.
            this.OutdoorGroupName = outdoorApplianceInfo?.SelectionInfo?.Group?.GetCombineGroupName(" ").Trim() ?? "室外機";
            this.IndoorGroupName = indoorApplianceInfo?.SelectionInfo?.Group?.GetCombineGroupName(" ").Trim() ?? "室内機";

            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }

        /// <summary>機器編成名称（ユーザーカタログ名）</summary>
        public string EqTypeName { get; set; }

        /// <summary>室外機の型式名</summary>
        public string OutdoorGroupName { get; set; }

        /// <summary>室内機の型式名</summary>
        public string IndoorGroupName { get; set; }

        /// <summary>登録する室外機と室内機の組（室内機台数は編集できる）</summary>
        public IList<AcPackageSetData> SetDatas { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private bool OkCanExecute()
        {
            // Names are checked for whitespace as well as empty, because OkExecute trims them
            // before use.
            return this.SetDatas.Any()
                && !string.IsNullOrWhiteSpace(this.EqTypeName)
                && !string.IsNullOrWhiteSpace(this.OutdoorGroupName)
                && !string.IsNullOrWhiteSpace(this.IndoorGroupName);
        }

        private void OkExecute()
        {
            var makerContainer = MasterData.Current.EqData.MakerContainer;
            // The user maker is identified by ViewOrder 10000, not by its name; the first match is
            // used.
            var userMaker = makerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
            if (userMaker == null)
            {
                // Created with view order 10000, so the lookup above finds it on later runs.
                userMaker = UserEqTools.CreateUserMaster(Guid.NewGuid(), "ユーザー機器", 10000, makerContainer);
                makerContainer.Items.Add(userMaker);
            }
            else
            {
                userMaker.UpdateDate = DateTime.Now;
            }

            // Trimming here means " A " and "A" look up the same catalog and group.
            Register(userMaker, this.EqTypeName.Trim(), this.OutdoorGroupName.Trim(), this.IndoorGroupName.Trim(),
                this.outdoorApplianceInfo?.SelectionInfo?.Group, this.indoorApplianceInfo?.SelectionInfo?.Group, this.SetDatas);

            // Set after Register has changed the maker and before it is written out.
            userMaker.FormatVersion = ApplianceMaker.UserMasterWriteVersion;
            UserEqTools.OutputJson(userMaker);
            this.EnterCloseView();
        }

        /// <summary>
        /// 組をユーザー機器メーカーへ書き込む。同名のカタログ・型式があればそこへ加え、なければ作る。
        /// 室外機と室内機の仕様はそれぞれの型式に、組は AcSetCombination（室内機の仕様キー → 室外機の仕様キー、台数）に入る。
        /// </summary>
        public static void Register(ApplianceMaker userMaker, string eqTypeName, string outdoorGroupName, string indoorGroupName,
            ApplianceGroup outdoorSourceGroup, ApplianceGroup indoorSourceGroup, IEnumerable<AcPackageSetData> setDatas)
        {
            // A catalog is reused only when both its Tag and its EqTypeName match; a same-named
            // catalog with another Tag leads to a new catalog.
            var catalog = userMaker.Catalogs.FirstOrDefault(item => UserEqTools.ConvertToString(item.Tag) == PackageTypeTag && item.EqTypeName == eqTypeName);
            if (catalog == null)
            {
                catalog = ApplianceMakerCatalog.CreateUserCatalog(userMaker, Guid.NewGuid(), Guid.NewGuid(), eqTypeName, false);
                catalog.Tag = PackageTypeTag;
                userMaker.Catalogs.Add(catalog);
            }

            // The entity is looked up by the catalog's EntityUid, and a new one is created with
            // that Uid.
            var entity = userMaker.Entities.FirstOrDefault(item => item.Uid == catalog.EntityUid);
            if (entity == null)
            {
                // All collections start empty so that the Add calls below and in the helpers have
                // somewhere to go.
                entity = new ApplianceMakerEntity()
                {
                    Uid = catalog.EntityUid,
                    ApplianceGroups = new DoRecordKeyList<string, ApplianceGroup>(),
                    ApplianceSpecs = new DoRecordList<ApplianceSpec>(),
                    ApplianceFigures = new DoRecordKeyList<string, ApplianceFigure>(),
                    ApplianceSpecGroups = new DoRecordList<ApplianceSpecGroup>(),
                    AcSetCombinations = new DoRecordList<AcSetCombination>(),
                    Tag = PackageTypeTag,
                };
                userMaker.Entities.Add(entity);
            }

            // If no source group was given, the outdoor group falls back to パッケージエアコン_室外機 and the
            // indoor group to 天井4方向カセット形.
            var outdoorGroup = FindOrAddGroup(entity, catalog.Uid, outdoorGroupName, outdoorSourceGroup, EqDataConstants.EqCategoryCodes.パッケージエアコン_室外機);
            var indoorGroup = FindOrAddGroup(entity, catalog.Uid, indoorGroupName, indoorSourceGroup, EqDataConstants.EqCategoryCodes.天井4方向カセット形);

            // Every set adds two new specs, even if an equal spec is already registered, so
            // running Register twice with the same sets doubles the specs and combinations.
            foreach (var setData in setDatas)
            {
                var outdoorSpec = AddSpec(entity, outdoorGroup, setData.OutdoorSpec);
                var indoorSpec = AddSpec(entity, indoorGroup, setData.IndoorSpec);
                // SpecKey holds the indoor spec and SetSpecKey the outdoor spec. Count is
                // IndoorCount, defaulting to 1 when null; the decimal is cast to int, which
                // truncates, so 2.7 becomes 2.
                entity.AcSetCombinations.Add(new AcSetCombination
                {
                    SpecKey = indoorSpec.Key,
                    SetSpecKey = outdoorSpec.Key,
                    Count = (int)(setData.IndoorCount ?? 1m)
                });
            }
        }

        /// <summary>
        /// A group matches on catalog Uid, category code and trimmed combined name. A new group
        /// gets a Guid key, takes AcCapacityType and AcIndoorLocationType from the source group
        /// (None without one), and stores the name in GroupName1.
        /// </summary>
        private static ApplianceGroup FindOrAddGroup(ApplianceMakerEntity entity, Guid catalogUid, string groupName, ApplianceGroup sourceGroup, EqDataConstants.EqCategoryCodes defaultCategory)
        {
            var category = sourceGroup?.EqCategoryCode ?? defaultCategory;
            var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == catalogUid && item.EqCategoryCode == category && item.GetCombineGroupName(" ").Trim() == groupName);
            if (group == null)
            {
                group = new ApplianceGroup
                {
                    Key = Guid.NewGuid().ToString(),
                    CatalogUid = catalogUid,
                    EqCategoryCode = category,
                    AcCapacityType = sourceGroup?.AcCapacityType ?? EqDataConstants.AcCapacityTypes.None,
                    AcIndoorLocationType = sourceGroup?.AcIndoorLocationType ?? EqDataConstants.AcIndoorLocationTypes.None,
                    GroupName1 = groupName
                };
                entity.ApplianceGroups.Add(group);
            }
            return group;
        }

        /// <summary>
        /// 仕様の複製を新しいキーで型式に加える
        /// </summary>
        private static ApplianceSpec AddSpec(ApplianceMakerEntity entity, ApplianceGroup group, ApplianceSpec source)
        {
            // The key is overwritten with a new Guid, so the same source spec registered twice
            // gives two specs with distinct keys.
            var spec = source.DeepClone<ApplianceSpec>();
            spec.Key = Guid.NewGuid().ToString();
            entity.ApplianceSpecs.Add(spec);
            // Spec and group are linked only through this ApplianceSpecGroup record, by their
            // keys.
            entity.ApplianceSpecGroups.Add(new ApplianceSpecGroup { SpecKey = spec.Key, GroupKey = group.Key });
            return spec;
        }
    }
}

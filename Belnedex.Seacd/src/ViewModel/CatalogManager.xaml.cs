/*
 * Flattens a maker catalog record into a read-only object whose values are captured once at
 * construction and joined into a display string.
 */
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    public class ApplianceMakerCatalogEx : CommonEntity.EntityUidBase
    {
        /// <summary>
        /// Reads the catalog's Maker right away, so Maker must be non-null or this throws; the
        /// values are then passed to the field-level constructor.
        /// </summary>
        public ApplianceMakerCatalogEx(EqDataModel.ApplianceMakerCatalog catalog) : this(catalog.Uid, catalog.Maker.Uid, catalog.Maker.Title, catalog.EqTypeKey, catalog.EqTypeName, catalog.IssuedDate)
        {
        }
        public ApplianceMakerCatalogEx(System.Guid catalogUid, System.Guid makerUid, string makerTitle, string eqTypeKey, string eqTypeName, string issuedDate)
        {
            // Uid, inherited from the base class, holds the catalog's id, while the maker's id
            // goes to MakerUid.
            Uid = catalogUid;
            MakerUid = makerUid;
            MakerTitle = makerTitle;
            EqTypeKey = eqTypeKey;
            EqTypeName = eqTypeName;
            IssuedDate = issuedDate;
        }
        public System.Guid MakerUid { get; }
        public string MakerTitle { get; }
        public string EqTypeKey { get; }
        public string EqTypeName { get; }
        public string IssuedDate { get; }
        /// <summary>
        /// string.Join treats null entries as empty, so separators remain; title T, null name and
        /// date D give "T  D".
        /// </summary>
        public override string ToString() => string.Join(" ", MakerTitle, EqTypeName, IssuedDate);
    }

}

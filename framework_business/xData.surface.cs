using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// The items of a surface app as a grid: one row per item, with the columns itemID, surfaceId,
    /// isActive and one text column per value field named after its surfaceFieldName. The values
    /// are kept in pal_SurfaceFieldData, one row per item and field, in the column of the field's
    /// type; here they are read back as text: numbers and amounts as typed, dates as yyyy-MM-dd,
    /// yes/no as 1/0, picks as the display text of their lookup rows.
    /// </summary>
    public static partial class xData
    {
        /// <summary>The name of the column that holds the item's recId in a surface grid.</summary>
        public const string SurfaceItemColumn = "itemID";

        /// <summary>The active fields' data of the surface's items that are not deleted (drafts included).</summary>
        public static DataTable GetSurfaceData(int surfaceId, bool isCoreDatabase)
        {
            return SurfaceGrid(surfaceId, 0, true, false, isCoreDatabase);
        }

        /// <summary>
        /// Every value field's data (inactive fields too) of the surface's items; deleted items only
        /// when includeDeleted. The export of a surface and the import template use it; an address
        /// stays as it is stored ("~1~street~|~~2~..."), so that the import reads it back.
        /// </summary>
        public static DataTable GetSurfaceDataAll(int surfaceId, bool includeDeleted, bool isCoreDatabase)
        {
            return SurfaceGrid(surfaceId, 0, false, includeDeleted, isCoreDatabase, true);
        }

        /// <summary>The one item's row (no row when the item is not one of the surface's).</summary>
        public static DataTable GetSurfaceItemData(int surfaceId, int surfaceItemId, bool isCoreDatabase)
        {
            // Surface 0 means the item's own surface (MediSwitch asks for a patient by item only).
            if (surfaceId == 0)
                foreach (oSurfaceItem item in GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", xConstants.palDatabase, isCoreDatabase))
                    surfaceId = item.surfaceId;
            return SurfaceGrid(surfaceId, surfaceItemId, false, true, isCoreDatabase);
        }

        /// <summary>
        /// Turns field data rows (one per item and field, as pal_SurfaceFieldData and
        /// sp_GetChildSurfaceData give them) into the surface grid of the surface's active fields.
        /// The rows need surfaceItemId, surfaceFieldID and the value columns; an isActive column, when
        /// there, is the item's flag.
        /// </summary>
        public static DataTable PivotSurfaceData(DataTable fieldData, int surfaceId, bool isCoreDatabase)
        {
            List<oSurfaceField> fields = SurfaceValueFields(surfaceId, true, isCoreDatabase);
            return Pivot(fieldData, surfaceId, fields, SurfaceLookupTexts(isCoreDatabase));
        }

        /// <summary>True for the field types that keep a value per item (the others are layout: tabs, groups, texts, buttons, embedded surfaces).</summary>
        public static bool IsSurfaceValueField(int surfaceFieldTypeId)
        {
            switch ((pNums.FieldType)surfaceFieldTypeId)
            {
                case pNums.FieldType.TextBox:
                case pNums.FieldType.DropDown:
                case pNums.FieldType.Numeric:
                case pNums.FieldType.Lookup:
                case pNums.FieldType.Date:
                case pNums.FieldType.RadioButtonList:
                case pNums.FieldType.HyperLink:
                case pNums.FieldType.CheckBoxList:
                case pNums.FieldType.CheckBox:
                case pNums.FieldType.Currency:
                case pNums.FieldType.TextArea:
                case pNums.FieldType.CheckBoxListH:
                case pNums.FieldType.FileUpload:
                case pNums.FieldType.Address:
                case pNums.FieldType.ControlsField:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The value fields of the surface (only the active ones when activeOnly), by sequence.</summary>
        public static List<oSurfaceField> SurfaceValueFields(int surfaceId, bool activeOnly, bool isCoreDatabase)
        {
            ArrayList all = activeOnly
                ? GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",1", "sequence, recId", xConstants.palDatabase, isCoreDatabase)
                : GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence, recId", xConstants.palDatabase, isCoreDatabase);
            return all.Cast<oSurfaceField>().Where(f => IsSurfaceValueField(f.surfaceFieldTypeId)).ToList();
        }

        /// <summary>The display text of every lookup row by its recId.</summary>
        public static Dictionary<int, string> SurfaceLookupTexts(bool isCoreDatabase)
        {
            Dictionary<int, string> texts = new Dictionary<int, string>();
            foreach (oSurfaceLookup lookup in GetTypedCollection("recId", typeof(oSurfaceLookup), "recId", xConstants.palDatabase, isCoreDatabase))
                texts[lookup.recId] = lookup.display;
            return texts;
        }

        /// <summary>The value of one field of one item as the surface grid shows it.</summary>
        public static string SurfaceFieldValueText(oSurfaceField field, oSurfaceFieldData data, Dictionary<int, string> lookupTexts)
        {
            if (data == null) return string.Empty;
            switch ((pNums.FieldType)field.surfaceFieldTypeId)
            {
                case pNums.FieldType.DropDown:
                    return data.surfaceFieldValueNum.ToString(CultureInfo.InvariantCulture);
                case pNums.FieldType.Numeric:
                    return data.surfaceFieldValueDecimal.ToString("0.##", CultureInfo.InvariantCulture);
                case pNums.FieldType.Currency:
                    if (data.surfaceFieldValueDecimal != 0 || string.IsNullOrEmpty(data.surfaceFieldValueChar))
                        return data.surfaceFieldValueDecimal.ToString("0.00", CultureInfo.InvariantCulture);
                    return data.surfaceFieldValueChar;
                case pNums.FieldType.Date:
                    return data.surfaceFieldValueDate == DateTime.MinValue ? string.Empty : data.surfaceFieldValueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case pNums.FieldType.CheckBox:
                    return data.surfaceFieldValueBool ? "1" : "0";
                case pNums.FieldType.Lookup:
                case pNums.FieldType.RadioButtonList:
                    // A picklist of a module stores the picked key as text.
                    if (field.relationalObject.Length > 0) return data.surfaceFieldValueChar;
                    string text;
                    return lookupTexts.TryGetValue(data.surfaceFieldLookupID, out text) ? text : string.Empty;
                case pNums.FieldType.CheckBoxList:
                case pNums.FieldType.CheckBoxListH:
                    return string.Join(", ", SurfacePickedLookups(data.surfaceFieldValueChar, field.alternateView)
                        .Where(id => lookupTexts.ContainsKey(id)).Select(id => lookupTexts[id]));
                case pNums.FieldType.Address:
                    return string.Join(", ", SurfaceAddressParts(data.surfaceFieldValueChar).Where(p => p.Length > 0));
                default:
                    return data.surfaceFieldValueChar ?? string.Empty;
            }
        }

        /// <summary>The six parts of an address value "~1~street~|~~2~..~|~..~6~code" (empty where a part is missing).</summary>
        public static string[] SurfaceAddressParts(string value)
        {
            string[] parts = new string[6];
            for (int i = 0; i < parts.Length; i++) parts[i] = string.Empty;
            foreach (string entry in (value ?? string.Empty).Split(new[] { "~|~" }, StringSplitOptions.None))
            {
                int number;
                if (entry.Length >= 3 && entry[0] == '~' && entry[2] == '~' && int.TryParse(entry.Substring(1, 1), out number) && number >= 1 && number <= 6)
                    parts[number - 1] = entry.Substring(3).Trim();
            }
            return parts;
        }

        /// <summary>
        /// The lookup recIds of a multiple pick: "4,9" in the alternate view, otherwise entries
        /// "id~R~reason" separated by "~|~" (unticked boxes leave an empty id).
        /// </summary>
        public static List<int> SurfacePickedLookups(string value, bool alternateView)
        {
            List<int> ids = new List<int>();
            if (string.IsNullOrEmpty(value)) return ids;
            string[] entries = alternateView ? value.Split(',') : value.Split(new[] { "~|~" }, StringSplitOptions.None);
            foreach (string entry in entries)
            {
                string id = entry;
                int reason = id.IndexOf("~R~", StringComparison.Ordinal);
                if (reason >= 0) id = id.Substring(0, reason);
                int recId;
                if (int.TryParse(id.Trim(), out recId) && recId > 0) ids.Add(recId);
            }
            return ids;
        }

        private static DataTable SurfaceGrid(int surfaceId, int surfaceItemId, bool activeFieldsOnly, bool includeDeleted, bool isCoreDatabase, bool storedAddress = false)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            command.CommandText =
                "SELECT d.recId, d.surfaceFieldID, d.surfaceFieldLookupID, d.surfaceFieldValueBool, d.surfaceFieldValueChar, " +
                "d.surfaceFieldValueDate, d.surfaceFieldValueDecimal, d.surfaceFieldValueNum, i.recId AS surfaceItemId, i.isActive " +
                "FROM " + TableName(typeof(oSurfaceItem), xConstants.palDatabase) + " i " +
                "LEFT JOIN " + TableName(typeof(oSurfaceFieldData), xConstants.palDatabase) + " d ON d.surfaceItemId = i.recId " +
                "WHERE i.surfaceId = @surfaceId" +
                (includeDeleted ? string.Empty : " AND coalesce(i.isDeleted, 0) = 0") +
                (surfaceItemId > 0 ? " AND i.recId = @surfaceItemId" : string.Empty) +
                " ORDER BY i.recId, d.recId";
            command.Parameters.AddWithValue("surfaceId", surfaceId);
            if (surfaceItemId > 0) command.Parameters.AddWithValue("surfaceItemId", surfaceItemId);
            DataTable raw = Query(command, isCoreDatabase);
            List<oSurfaceField> fields = SurfaceValueFields(surfaceId, activeFieldsOnly, isCoreDatabase);
            return Pivot(raw, surfaceId, fields, SurfaceLookupTexts(isCoreDatabase), storedAddress);
        }

        private static DataTable Pivot(DataTable fieldData, int surfaceId, List<oSurfaceField> fields, Dictionary<int, string> lookupTexts, bool storedAddress = false)
        {
            DataTable grid = new DataTable("SurfaceData");
            grid.Columns.Add(SurfaceItemColumn, typeof(int));
            grid.Columns.Add("surfaceId", typeof(int));
            grid.Columns.Add("isActive", typeof(bool));
            foreach (oSurfaceField field in fields)
                if (!grid.Columns.Contains(field.surfaceFieldName))
                    grid.Columns.Add(field.surfaceFieldName, typeof(string));
            if (fieldData == null) return grid;

            DataColumn activeColumn = fieldData.Columns.Contains("isActive") ? fieldData.Columns["isActive"] : null;
            Dictionary<int, DataRow> rows = new Dictionary<int, DataRow>();
            Dictionary<int, oSurfaceField> byId = new Dictionary<int, oSurfaceField>();
            foreach (oSurfaceField field in fields) byId[field.recId] = field;

            ArrayList values = ToObjects(typeof(oSurfaceFieldData), fieldData);
            for (int i = 0; i < values.Count; i++)
            {
                DataRow source = fieldData.Rows[i];
                oSurfaceFieldData value = (oSurfaceFieldData)values[i];
                int itemId = value.surfaceItemId;
                if (itemId <= 0) continue;
                DataRow row;
                if (!rows.TryGetValue(itemId, out row))
                {
                    row = grid.NewRow();
                    row[SurfaceItemColumn] = itemId;
                    row["surfaceId"] = surfaceId;
                    row["isActive"] = activeColumn == null || IntOf(source[activeColumn]) != 0;
                    foreach (oSurfaceField field in fields) row[field.surfaceFieldName] = string.Empty;
                    rows[itemId] = row;
                    grid.Rows.Add(row);
                }
                oSurfaceField valueField;
                if (!byId.TryGetValue(value.surfaceFieldID, out valueField)) continue;
                // The first stored row of a field is its value, as the form reads it.
                if (row[valueField.surfaceFieldName].ToString().Length > 0) continue;
                row[valueField.surfaceFieldName] = storedAddress && valueField.surfaceFieldTypeId == (int)pNums.FieldType.Address
                    ? value.surfaceFieldValueChar : SurfaceFieldValueText(valueField, value, lookupTexts);
            }
            return grid;
        }

        private static int IntOf(object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            if (value is bool) return (bool)value ? 1 : 0;
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}

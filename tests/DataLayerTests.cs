/*
 * These tests run xData's typed reads and writes against the shared test database through the pal_
 * table prefix, on room, promotion and calendar records. Each test tags the rows it inserts with a
 * fresh Guid fragment and filters on that tag, so rows left by other tests or runs do not change
 * the counts. Criteria go in as a comma-separated field list with a matching comma-separated value
 * list. A value starting with "~" carries an operator such as <>, >=, <, <= or () for a list. The
 * ArrayList results become typed arrays through the ListExtensions helper at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using framework_business;
using Xunit;

namespace tests
{
    /// <summary>The rules of xData's criteria and writes, against the test database.</summary>
    public class DataLayerTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// Inserts one room and returns the key SaveTyped gives back, which later reads compare
        /// with recId.
        /// </summary>
        private static int Save(string name, int sequence, bool active)
        {
            oCalendarRoom room = new oCalendarRoom { name = name, sequence = sequence, isActive = active };
            return xData.SaveTyped("recId", typeof(oCalendarRoom), room, "pal_", false);
        }

        [Fact]
        public void CriteriaSelectByEqualityOperatorsListsAndNoMatch()
        {
            // Eight hex characters of a new Guid start every name in this test, so the prefix
            // queries below match only these three rooms.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int a = Save(tag + "a", 1, true), b = Save(tag + "b", 2, false), c = Save(tag + "c", 3, true);

            // Specific matching is exact, so tag + "b" finds room b alone.
            ArrayList equal = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "name", tag + "b", "", "pal_");
            Assert.Equal(b, Assert.Single(equal.ToArray<oCalendarRoom>()).recId);

            // isActive is given as 1 alongside c's name. Room a is also active but has another
            // name, so only c comes back.
            ArrayList several = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "isActive,name", "1," + tag + "c", "", "pal_");
            Assert.Equal(c, Assert.Single(several.ToArray<oCalendarRoom>()).recId);

            // The Begins variant matches the name by prefix, so tag picks all three rooms. "~<>2"
            // then drops b (sequence 2), and ordering by sequence gives a, then c.
            ArrayList notEqual = xData.GetTypedByCriteriaBegins("recId", typeof(oCalendarRoom), "name,sequence", tag + ",~<>2", "sequence", "pal_");
            Assert.Equal(new[] { a, c }, notEqual.ToArray<oCalendarRoom>().Select(r => r.recId));

            // A field may appear twice to form a range: sequence >= 2 and < 3 leaves only b. The
            // table form returns isActive as a bool column, false for b.
            DataTable range = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oCalendarRoom), "name,sequence,sequence", tag + ",~>=2,~<3", "", "pal_");
            Assert.Equal(b, (int)Assert.Single(range.Rows.Cast<DataRow>())["recId"]);
            Assert.False((bool)range.Rows[0]["isActive"]);

            // The test expects the list after "~()" to take the rest of the value string, commas
            // included, so "~()a,c" is one value. With "recId DESC" the order is c, then a.
            ArrayList inList = xData.GetTypedByCriteriaBegins("recId", typeof(oCalendarRoom), "name,recId", tag + ",~()" + a + "," + c, "recId DESC", "pal_");
            Assert.Equal(new[] { c, a }, inList.ToArray<oCalendarRoom>().Select(r => r.recId));

            // A list may also be separated by pipes: sequences 1|3 give a and c.
            ArrayList pipeList = xData.GetTypedByCriteriaBegins("recId", typeof(oCalendarRoom), "name,sequence", tag + ",~()1|3", "sequence", "pal_");
            Assert.Equal(new[] { a, c }, pipeList.ToArray<oCalendarRoom>().Select(r => r.recId));

            // A name no one has gives an empty list, and so does an empty value for recId.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "name", tag + "x", "", "pal_"));
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "recId", "", "", "pal_"));
            // Room b exists but is inactive, so both criteria together match nothing.
            Assert.False(xData.VerifyExists("recId", typeof(oCalendarRoom), "name,isActive", tag + "b,1", "", "pal_"));
        }

        [Fact]
        public void DatesCompareWithTheCanvasPromotionCriteria()
        {
            // The full Guid as caption keeps these two promotions apart from any others.
            string tag = Guid.NewGuid().ToString("N");
            // current runs from yesterday to tomorrow, while past ended two days ago.
            oPromotion current = new oPromotion { caption = tag, isActive = true, startDate = DateTime.Today.AddDays(-1), endDate = DateTime.Today.AddDays(1) };
            oPromotion past = new oPromotion { caption = tag, isActive = true, startDate = DateTime.Today.AddDays(-9), endDate = DateTime.Today.AddDays(-2) };
            current.recId = xData.SaveTyped("recId", typeof(oPromotion), current, "pal_", false);
            xData.SaveTyped("recId", typeof(oPromotion), past, "pal_", false);

            // The criteria are startDate <= today and endDate >= today, both written as
            // ToShortDateString text in the culture of the test process. Only current spans today.
            ArrayList shown = xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotion), "isActive,startDate,endDate,caption",
                "1,~<=" + DateTime.Now.ToShortDateString() + ",~>=" + DateTime.Now.ToShortDateString() + "," + tag, "endDate", "pal_");
            Assert.Equal(current.recId, Assert.Single(shown.ToArray<oPromotion>()).recId);
        }

        [Fact]
        public void SaveReadBackUpdateAndDelete()
        {
            string tag = Guid.NewGuid().ToString("N");
            int id = Save(tag, 7, true);
            // Reading by recId returns the row just saved; the [0] index throws if it is missing.
            oCalendarRoom room = (oCalendarRoom)xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "recId", id.ToString(), "", "pal_")[0];
            Assert.Equal(tag, room.name);
            Assert.True(room.isActive);

            room.name = tag + "-changed";
            room.isActive = false;
            // UpdateTyped finds the row by the key value given as text and returns true once it
            // has updated it.
            Assert.True(xData.UpdateTyped("recId", id.ToString(), typeof(oCalendarRoom), room, "pal_", false));
            room = (oCalendarRoom)xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "recId", id.ToString(), "", "pal_")[0];
            Assert.Equal(tag + "-changed", room.name);
            Assert.False(room.isActive);

            Assert.True(xData.DeleteTyped("recId", id.ToString(), typeof(oCalendarRoom), "pal_", false));
            Assert.False(xData.VerifyExists("recId", typeof(oCalendarRoom), "recId", id.ToString(), "", "pal_"));
            // After deletion there is no row to update, so UpdateTyped returns false.
            Assert.False(xData.UpdateTyped("recId", id.ToString(), typeof(oCalendarRoom), room, "pal_", false));
        }

        [Fact]
        public void CollectionsAreSavedWithTheirKeysAndUpdated()
        {
            string tag = Guid.NewGuid().ToString("N");
            List<oCalendarRoom> rooms = new List<oCalendarRoom> { new oCalendarRoom { name = tag, sequence = 1 }, new oCalendarRoom { name = tag, sequence = 2 } };
            // SaveTypedCollection writes each new key back into the object's recId, and the update
            // below relies on it to find the rows.
            Assert.True(xData.SaveTypedCollection("recId", typeof(oCalendarRoom), rooms, "pal_", false));
            Assert.All(rooms, r => Assert.True(r.recId > 0));
            rooms.ForEach(r => r.sequence += 10);
            Assert.True(xData.UpdateTypedCollection("recId", typeof(oCalendarRoom), rooms, "pal_", false));
            // Both sequences were raised by 10, and reading back sorted by sequence gives 11, 12.
            Assert.Equal(new[] { 11, 12 }, xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "name", tag, "sequence", "pal_").ToArray<oCalendarRoom>().Select(r => r.sequence));
        }

        [Fact]
        public void ProcsAreCalledWithTheParametersAsNamedArguments()
        {
            // A random owner id from 100000 to 899999 makes it unlikely that calendars or grants
            // from other runs involve these users.
            int owner = new Random().Next(100000, 900000);
            oCalendar calendar = new oCalendar { name = Guid.NewGuid().ToString("N"), isActive = true, isAccessRestricted = true, userIdSaved = owner };
            calendar.recId = xData.SaveTyped("recId", typeof(oCalendar), calendar, "pal_", false);
            // Only owner + 1 is granted access through a calendar-user row; owner + 2 has no row.
            xData.SaveTyped("recId", typeof(oCalendarUser), new oCalendarUser { calendarId = calendar.recId, userId = owner + 1 }, "pal_", false);

            // Calls sp_CalendarAccess with one parameter named userId and yields the keys of the
            // calendars it returns.
            Func<int, IEnumerable<int>> access = userId => xData.GetTypedCollectionByProc("recId", typeof(oCalendar), "sp_CalendarAccess",
                new List<oDynamicParam> { new oDynamicParam { paramDisplayName = "userId", paramObject = userId } }, "pal_", false).ToArray<oCalendar>().Select(c => c.recId);
            Assert.Contains(calendar.recId, access(owner + 1));
            Assert.DoesNotContain(calendar.recId, access(owner + 2));
            // The owner has no grant row, yet the test expects the procedure's table form to
            // return the restricted calendar with isAccessRestricted true.
            DataTable table = xData.GetTypedTableByProc("recId", typeof(oCalendar), "sp_CalendarAccess",
                new List<oDynamicParam> { new oDynamicParam { paramDisplayName = "userId", paramObject = owner } }, "pal_", false);
            Assert.Contains(table.Rows.Cast<DataRow>(), r => (int)r["recId"] == calendar.recId && (bool)r["isAccessRestricted"]);
        }
    }

    internal static class ListExtensions
    {
        /// <summary>
        /// Casts every element to T; an element of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static T[] ToArray<T>(this ArrayList list) => list.Cast<T>().ToArray();
    }
}

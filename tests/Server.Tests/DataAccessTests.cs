using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Xunit;

namespace Server.Tests
{
    public class DataReaderMapperTests
    {
        [Fact]
        public void MapsSnakeCaseColumnsWithTheirTypesAndSkipsNulls()
        {
            var id = Guid.NewGuid();
            var table = new DataTable();
            table.Columns.Add("device_id", typeof(Guid));
            table.Columns.Add("FRIENDLY_NAME", typeof(string));
            table.Columns.Add("is_hub", typeof(sbyte));           // TINYINT
            table.Columns.Add("is_enabled", typeof(sbyte));       // TINYINT into bool?
            table.Columns.Add("last_checkin_utc", typeof(long));  // BIGINT epoch ms
            table.Columns.Add("pin", typeof(int));
            table.Columns.Add("no_such_property", typeof(string));
            table.Rows.Add(id, "Room 1", (sbyte)1, (sbyte)1, 1600000000123L, DBNull.Value, "x");
            table.Rows.Add(Guid.Empty, "Room 2", (sbyte)0, (sbyte)0, 0L, 42, "y");

            var devices = DataReaderMapper.Map<Device>(table.CreateDataReader());

            Assert.Equal(2, devices.Count);
            Assert.Equal(id.ToString(), devices[0].DeviceId);
            Assert.Equal("Room 1", devices[0].FriendlyName);
            Assert.Equal(1, devices[0].IsHub);
            Assert.True(devices[0].IsEnabled);
            Assert.Equal(1600000000123L, devices[0].LastCheckinUtc);
            Assert.Null(devices[0].Pin);
            Assert.False(devices[1].IsEnabled);
            Assert.Equal(42, devices[1].Pin);
        }

        [Fact]
        public void MapsEnumsFromNumbersAndNames()
        {
            var table = new DataTable();
            table.Columns.Add("device_type", typeof(object));
            table.Columns.Add("start_timestamp", typeof(decimal));
            table.Rows.Add(2, 5m);
            table.Rows.Add("client", 6m);

            var events = DataReaderMapper.Map<DeviceEventModel>(table.CreateDataReader());

            Assert.Equal(DeviceType.Hub, events[0].DeviceType);
            Assert.Equal(DeviceType.Client, events[1].DeviceType);
            Assert.Equal(new[] { 5L, 6L }, events.Select(e => e.StartTimestamp));
        }
    }

    public class PaginatorTests
    {
        private static List<DevicePin> Pins() => new List<DevicePin>
        {
            new DevicePin { DeviceId = "d1", Fqdn = "beta.example.org", Pin = "1", IsReserved = true },
            new DevicePin { DeviceId = "d2", Fqdn = "alpha.example.org", Pin = "2" },
            new DevicePin { DeviceId = "d3", Fqdn = "gamma.example.org" },
            new DevicePin { DeviceId = "d4", Fqdn = "delta.other.net", Pin = "4" },
        };

        [Fact]
        public void FiltersByPinReservationAndQueryThenSortsAndCountsBeforePaging()
        {
            var paginator = new Paginator<DevicePin>();

            var (total, page) = paginator.Paginate("org", Pins(), hasPin: true, isReserved: false, orderByColumn: "fqdn", query: "EXAMPLE");
            Assert.Equal(1, total);
            Assert.Equal(new[] { "d2" }, page.Select(p => p.DeviceId));

            (total, page) = paginator.Paginate("org", Pins(), hasPin: false);
            Assert.Equal(new[] { "d3" }, page.Select(p => p.DeviceId));

            (total, page) = paginator.Paginate("org", Pins(), orderByColumn: "Fqdn", ascend: false, currentPage: 2, pageSize: 3);
            Assert.Equal(4, total);
            Assert.Equal(new[] { "d2" }, page.Select(p => p.DeviceId));

            // The query is looked for only in the columns named by includeColumns.
            (total, _) = paginator.Paginate("org", Pins(), query: "d4", includeColumns: "Fqdn");
            Assert.Equal(0, total);
            (total, _) = paginator.Paginate("org", Pins(), query: "d4", includeColumns: "DeviceId");
            Assert.Equal(1, total);
        }

        [Fact]
        public void PagesDefaultToTwentyItems()
        {
            var many = Enumerable.Range(0, 45).Select(i => new DevicePin { DeviceId = "d" + i }).ToList();
            var (total, page) = new Paginator<DevicePin>().Paginate("org", many, currentPage: 3);
            Assert.Equal(45, total);
            Assert.Equal(new[] { "d40", "d41", "d42", "d43", "d44" }, page.Select(p => p.DeviceId));
            Assert.Empty(new Paginator<DevicePin>().Paginate("org", many, currentPage: 4).Item2);   // past the last page
        }
    }

    public class DatetimeDataAccessTests
    {
        private const long Day = 86400000L;

        [Fact]
        public void DiffsUseFixedUnitsAndFloor()
        {
            Assert.Equal(1, DatetimeDataAccess.UnixDatediff("YYYY", 0, 366 * Day));
            Assert.Equal(2, DatetimeDataAccess.UnixDatediff("m", 0, 60 * Day));
            Assert.Equal(90, DatetimeDataAccess.UnixDatediff("mi", 0, 90 * 60000L));
            Assert.Equal(-2, DatetimeDataAccess.UnixDatediff("day", 0, -36 * 3600000L));
            Assert.Equal(0, DatetimeDataAccess.UnixDatediff("fortnight", 0, 30 * Day));
        }

        [Fact]
        public void AddsUseTheSameUnitsAndDaysFloorToUtcMidnight()
        {
            Assert.Equal(1000 + 30 * Day, DatetimeDataAccess.UnixDateadd("month", 1, 1000));
            Assert.Equal(1000 + 2 * 7 * Day, DatetimeDataAccess.UnixDateadd("week", 2, 1000));
            Assert.Equal(1005, DatetimeDataAccess.UnixDateadd("fortnight", 5, 1000));
            Assert.Equal(Day, DatetimeDataAccess.DayOnMillis(Day + 3600000L));
            var utc = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            Assert.Equal(utc, DatetimeDataAccess.DateTimeFromMilliseconds(DatetimeDataAccess.DateTimeToMilliSeconds(utc).Value));
            Assert.Null(DatetimeDataAccess.DateTimeToMilliSeconds(null));
        }
    }
}

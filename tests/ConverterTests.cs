/*
 * Checks that Converter splits combined ids into library and id from strings and numbers, that its
 * list forms treat unparseable entries differently, that alerts copy with a prefixed message, and
 * that dates map to Unix milliseconds.
 */
using System;
using UMKBUtils;
using UMKBUtils.Extensions;

namespace Tests{
    public class ConverterTests{
        [Fact]
        public void SplitsBigIdIntoLibraryAndId(){
            // A big id puts the library before a seven-digit id, so 120000345 = 12 × 10,000,000 +
            // 345 gives library 12 and id 345.
            var one = Converter.FromBigId("120000345");
            Assert.Equal((12, 345u), (one.lib, one.id));
            one = Converter.FromBigId(120000345u);
            Assert.Equal((12, 345u), (one.lib, one.id));
            // This list form drops "x" rather than keeping a null, so result positions no longer
            // match the input.
            var list = Converter.FromBigId(new[]{"120000345", "x", "70000001"});
            Assert.Equal(new[]{ 12, 7 }, list.ConvertAll(i => (int)i.lib));
            Assert.Null(Converter.FromBigId("x"));
        }

        [Fact]
        public void CongruentSplitKeepsNullInPlaceOfBadId(){
            var list = Converter.FromBigIdСongruence(new[]{"x", "70000001"});
            Assert.Null(list[0]);
            Assert.Equal((7, 1u), (list[1].lib, list[1].id));
        }

        [Fact]
        public void SplitsULongIdIntoIdAndLibrary(){
            // Here the library is the trailing four digits, so 3450012 gives id 345 and library
            // 12.
            var one = Converter.FromULongId("3450012");
            Assert.Equal((12, 345u), (one.lib, one.id));
            one = Converter.FromULongId(3450012UL);
            Assert.Equal((12, 345u), (one.lib, one.id));
            Assert.Null(Converter.FromULongId("x"));
        }

        [Fact]
        public void ConvertsAlertsWithUmkbPrefix(){
            var alert = Converter.ToUMKBAlert(new UMKBRequests.Models.API.Semantic.Alert{ code = 7, sticky = true, title = "t", level = "warning", message = "m" });
            Assert.Equal(("7", true, "t", "warning", "UMKB:m"), (alert.code, alert.sticky, alert.title, alert.level, alert.message));
            // ConvertAlert prefixes again, so converting twice stacks "UMKB:".
            alert = Converter.ConvertAlert(alert);
            Assert.Equal(("7", "UMKB:UMKB:m"), (alert.code, alert.message));
            Assert.Null(Converter.ToUMKBAlert(null));
            Assert.Null(Converter.ConvertAlert(null));
        }

        [Fact]
        public void DatesAreUnixMilliseconds(){
            // A DateTime of unspecified kind counts as UTC.
            Assert.Equal(1577934245678L, new DateTime(2020, 1, 2, 3, 4, 5, 678).ToInt64());
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc), 1577934245678L.ToDateTime());
        }
    }
}

/*
 * Saves a Point as x then y and loads it back in the same order into a new Point.
 */
namespace ES2Types {
    /// <summary>
    /// Saves a grid coordinate.
    /// </summary>
    public class ES2_Point : ES2Type {
        public ES2_Point() : base(typeof(Point)) {
        }

        public override void Write(object data, ES2Writer writer) {
            Point point = (Point)data;
            writer.Write(point.x);
            writer.Write(point.y);
        }

        public override object Read(ES2Reader reader) {
            // C# evaluates arguments left to right, so the first int read becomes x.
            return new Point(reader.Read<int>(), reader.Read<int>());
        }
    }
}

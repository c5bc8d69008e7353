namespace Daldevel.Utils
{
    /// <summary>
    /// Copies the values of one object's public readable properties onto the same writable properties of another.
    /// </summary>
    public static class MapObjectUtils
    {
        public static void Map(object source, object destination)
        {
            if (source == null || destination == null)
            {
                return;
            }

            var destinationType = destination.GetType();
            foreach (var property in source.GetType().GetProperties())
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var target = destinationType.GetProperty(property.Name);
                if (target != null && target.CanWrite && target.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    target.SetValue(destination, property.GetValue(source));
                }
            }
        }
    }
}

/*
 * Wraps LitJson's mapper and registers type conversions in the static constructor, which runs
 * before the first ToObject or ToJson call.
 */
using System;

public class JsonMapper
{
    static JsonMapper()
    {
        // Floats are written as doubles.
        LitJson.JsonMapper.RegisterExporter<float>((obj, writer) =>
        {
            writer.Write(Convert.ToDouble(obj));
        });

        // JSON doubles can fill float or string members, and JSON ints can fill long or string
        // members. For example, 5 read into a long gives 5L.
        LitJson.JsonMapper.RegisterImporter<double, float>((input) =>
        {
            return Convert.ToSingle(input);
        });

        LitJson.JsonMapper.RegisterImporter<int, long>((input) =>
        {
            return Convert.ToInt64(input);
        });

        LitJson.JsonMapper.RegisterImporter<double, string>((input) =>
        {
            return Convert.ToString(input);
        });

        LitJson.JsonMapper.RegisterImporter<int, string>((input) =>
        {
            return Convert.ToString(input);
        });
    }

    public static T ToObject<T>(string json)
    {
        return LitJson.JsonMapper.ToObject<T>(json);
    }

    public static string ToJson(object obj)
    {
        return LitJson.JsonMapper.ToJson(obj);
    }
}

/*
 * Lets System.Text.Json serialize any closed RangeList<T>. CanConvert accepts only generic types
 * whose definition is RangeList<>, and CreateConverter closes the nested RangeListJsonConverter
 * over that T and creates an instance of it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DataContainers;

public class RangeListJsonConverterFactory : JsonConverterFactory
{
	public override bool CanConvert(Type typeToConvert)
	{
		if (!typeToConvert.IsGenericType)
			return false;
		return typeToConvert.GetGenericTypeDefinition() == typeof(RangeList<>);
	}
		
	public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
	{
		// Tを取得（RangeList<T>なら T）
		var elementType = typeToConvert.GetGenericArguments()[0];
			
		// 動的に型を生成: RangeList<T>.RangeListJsonConverter
		var converterType = typeof(RangeList<>.RangeListJsonConverter).MakeGenericType(elementType);
		// Activator needs a public parameterless constructor on the closed converter type.
		return (JsonConverter) Activator.CreateInstance(converterType)!;
	}
}

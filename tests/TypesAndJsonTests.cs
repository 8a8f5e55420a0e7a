/*
 * Covers type discovery and serialisation. Assembly providers supply assemblies, and type
 * providers scan those assemblies for types assignable to a given type. The serialisation test
 * round-trips JSON, compares compact output with indented output and checks the trace-string
 * serialisers. A final test checks that a JSON null payload throws rather than giving null.
 */
using System.Reflection;
using System.Text.Json;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class TypesAndJsonTests
{
    [Fact]
    public void TypeDiscovery_FindsTheTypesAssignableToAGivenTypeButNotTheTypeItself()
    {
        var library = typeof(ILog).Assembly;
        // The assembly of object is included so the except-System decorator has a system assembly
        // to drop, leaving only the library.
        var specified = new AssemblyProviderSpecifiedAssemblies(new List<Assembly> { library, typeof(object).Assembly });

        var logs = new TypeProviderLoadedTypesOfType(typeof(ILog), specified).Get();
        var fromAll = new TypeProviderTypesFromAllAssemblies(typeof(ILog)).Get();

        Assert.Contains(library, new AssemblyProviderAllLoaded().Get());
        Assert.Equal(new[] { library }, new AssemblyProviderDecoratorExceptSystem(specified).Get());
        Assert.Contains(typeof(FileLog), logs);
        Assert.DoesNotContain(typeof(ILog), logs);
        // Scanning all assemblies must find the same types as scanning the two chosen ones.
        // Ordering by full name makes the comparison independent of scan order.
        Assert.Equal(logs.OrderBy(type => type.FullName), fromAll.OrderBy(type => type.FullName));
    }

    private enum Colour
    {
        Red
    }

    private record Sample(string Name, Colour Colour);

    [Fact]
    public void Serialising_JsonRoundTripIndentedEnumNamesAndTraceStrings()
    {
        var json = new SystemTextJsonSerializer(new JsonSerializerOptions());
        ISerializeToHumanReadable indented = new SystemTextJsonSerializerIndented();

        Assert.Equal(new Sample("a", Colour.Red), json.Deserialize<Sample>(json.Serialize(new Sample("a", Colour.Red))));
        // With default options the plain serialiser writes the enum as its number, whereas the
        // indented serialiser below writes its name.
        Assert.Equal("{\"Name\":\"a\",\"Colour\":0}", json.Serialize(new Sample("a", Colour.Red)));
        Assert.Equal("{\n  \"Name\": \"a\",\n  \"Colour\": \"Red\"\n}", indented.Serialize(new Sample("a", Colour.Red)).Replace("\r\n", "\n"));
        // The friendly-name serialiser writes the type's name with its generic argument rather
        // than the value, and it writes an empty string for null.
        Assert.Equal("Page<Int32>", new SerializeToTraceStringFriendlyName().Serialize(new Page<int>(new int[0], 0)));
        Assert.Equal(string.Empty, new SerializeToTraceStringFriendlyName().Serialize<string>(null));
        Assert.Equal(string.Empty, new SerializeToTraceStringNullObject().Serialize("anything"));
    }

    [Fact]
    public void DeserialisingJsonNullThrowsInsteadOfReturningNull()
    {
        Assert.Throws<InvalidOperationException>(() => new SystemTextJsonSerializer(new JsonSerializerOptions()).Deserialize<Sample>("null"));
        Assert.Throws<InvalidOperationException>(() => new SystemTextJsonSerializerIndented().Deserialize<Sample>("null"));
    }
}

// Generates the service contracts of 001_ABServer (Contracts/I*.cs) from the public instance methods of the seven
// service classes, as they stand in the files of the build (src/**, less ABServer.csproj's Compile Remove entries).
// Signatures are copied as written (types, defaults); a nested type that a source file reaches through a using
// directive is written in full. The binding rules are in the head of each generated file.
// Run from the repository root: dotnet run --project tools/contractgen -- . write   ("check" only reports)
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Text;
using System.Text.RegularExpressions;

// The first argument is the repository root; all other paths are built from it.
var root = args.Length > 0 ? args[0] : ".";
var outDir = Path.Combine(root, "001_ABServer/Contracts");
// Any mode other than "write" only builds and prints the report.
var mode = args.Length > 1 ? args[1] : "write";
// Each class name is paired with the interface file generated for it in Contracts.
var services = new (string cls, string iface)[] {
    ("ABDataService", "IABDataService"), ("ABUtilityService", "IABUtilityService"), ("ABConfigurationService", "IABConfigurationService"),
    ("ABReportService", "IABReportService"), ("GenericService", "IGenericService"), ("RegistrationService", "IRegistrationService"), ("ABImportService", "IABImportService") };

// files of the build: src/**/*.cs minus the csproj's Compile Remove entries
var csproj = File.ReadAllText(Path.Combine(root, "001_ABServer/ABServer.csproj"));
// A Remove entry may list several paths separated by ';'. Each one is resolved against the project
// folder and normalized with GetFullPath so that it compares equal to the paths that
// Directory.GetFiles returns.
var removed = new HashSet<string>(Regex.Matches(csproj, "<Compile\\s+Remove=\"([^\"]+)\"").SelectMany(m => m.Groups[1].Value.Split(';')).Select(p => Path.GetFullPath(Path.Combine(root, "001_ABServer", p.Trim()))));
// Ordinal sorting fixes the order of files, and so the order of operations and which duplicate is
// kept, on every machine.
var srcFiles = Directory.GetFiles(Path.Combine(root, "001_ABServer/src"), "*.cs", SearchOption.AllDirectories).Where(f => !removed.Contains(Path.GetFullPath(f))).OrderBy(f => f, StringComparer.Ordinal).ToList();
// Defining AB_SERVER makes code inside #if AB_SERVER blocks part of the parsed trees.
var parseOpts = new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: new[] { "AB_SERVER" });

// enums: declared in the sources (001 src, ABGeneral, 002, stubs) or classed as enum in the gap list
var enums = new HashSet<string>();
// Generated Contracts files and obj/bin output are skipped, so earlier output never feeds back
// into the generator.
foreach (var dir in new[] { "001_ABServer", "002_Integration", "stubs" })
    foreach (var f in Directory.GetFiles(Path.Combine(root, dir), "*.cs", SearchOption.AllDirectories).Where(f => !f.Contains("/obj/") && !f.Contains("/bin/") && !f.Contains("/Contracts/")))
        foreach (var e in CSharpSyntaxTree.ParseText(File.ReadAllText(f), parseOpts).GetRoot().DescendantNodes().OfType<EnumDeclarationSyntax>())
            enums.Add(e.Identifier.Text);
var gapTypes = Path.Combine(root, "../shared/gaps/missing_types.tsv"); // the gap list: enums not yet declared
// Holds the name of every class, struct, interface and record in the three folders. A gap-list row
// whose name is declared here is not counted as an enum.
var classesDeclared = new HashSet<string>();
foreach (var dir in new[] { "001_ABServer", "002_Integration", "stubs" })
    foreach (var f in Directory.GetFiles(Path.Combine(root, dir), "*.cs", SearchOption.AllDirectories).Where(f => !f.Contains("/obj/") && !f.Contains("/bin/") && !f.Contains("/Contracts/")))
        foreach (var e in CSharpSyntaxTree.ParseText(File.ReadAllText(f), parseOpts).GetRoot().DescendantNodes().OfType<TypeDeclarationSyntax>())
            classesDeclared.Add(e.Identifier.Text);
// Maps a nested type's simple name to the full names of its containing types. For example, Row
// declared in class Report of namespace ABServer maps Row to "ABServer.Report".
var nested = new Dictionary<string, List<string>>();
// A name declared outside any type is never qualified, even if the same name is also nested
// somewhere else.
var topLevel = new HashSet<string>();
string FullName(BaseTypeDeclarationSyntax t)
{
    var parts = new List<string>();
    // Walks up to the root and puts each type or namespace name in front, giving "ABServer.Report"
    // for the example above.
    for (SyntaxNode n = t; n != null; n = n.Parent)
    {
        if (n is BaseTypeDeclarationSyntax bt) parts.Insert(0, bt.Identifier.Text);
        else if (n is BaseNamespaceDeclarationSyntax ns) parts.Insert(0, ns.Name.ToString());
    }
    return string.Join(".", parts);
}
foreach (var dir in new[] { "001_ABServer", "002_Integration", "stubs" })
    foreach (var f in Directory.GetFiles(Path.Combine(root, dir), "*.cs", SearchOption.AllDirectories).Where(f => !f.Contains("/obj/") && !f.Contains("/bin/") && !f.Contains("/Contracts/")))
        foreach (var e in CSharpSyntaxTree.ParseText(File.ReadAllText(f), parseOpts).GetRoot().DescendantNodes().OfType<BaseTypeDeclarationSyntax>())
        {
            if (e.Parent is BaseTypeDeclarationSyntax p)
            {
                if (!nested.TryGetValue(e.Identifier.Text, out var l)) nested[e.Identifier.Text] = l = new List<string>();
                var fn = FullName(p);
                if (!l.Contains(fn)) l.Add(fn);
            }
            else topLevel.Add(e.Identifier.Text);
        }
// The first line of the TSV is a header. Column 0 holds the type name and column 5 its kind, and a
// row needs at least seven columns to count.
if (File.Exists(gapTypes))
    foreach (var line in File.ReadLines(gapTypes).Skip(1))
    {
        var c = line.Split('\t');
        if (c.Length > 6 && c[5] == "enum" && !classesDeclared.Contains(c[0])) enums.Add(c[0]);

    }

var simpleNames = new HashSet<string> { "string", "String", "int", "Int32", "long", "Int64", "bool", "Boolean", "double", "Double", "decimal", "Decimal",
    "float", "Single", "short", "Int16", "byte", "Byte", "char", "Char", "Guid", "DateTime", "TimeSpan", "DateTimeOffset", "uint", "ulong", "ushort", "sbyte" };
// A type counts as simple when it can travel in the query string: a listed primitive or any known
// enum.
bool IsSimple(TypeSyntax t)
{
    // A nullable type is never simple, so int? counts as complex.
    if (t is NullableTypeSyntax) return false;
    // Only the rightmost part of a qualified name is compared, so System.String matches "String".
    var last = t switch { QualifiedNameSyntax q => q.Right.ToString(), AliasQualifiedNameSyntax a => a.Name.ToString(), _ => t.ToString() };
    if (last.Contains('<') || last.Contains('[')) return false;
    return simpleNames.Contains(last) || enums.Contains(last);
}
// string parameters that carry data of any length (JSON, SQL, scripts, file text, a webhook's payload): Mono drops a
// request line over about 16 KB, so they go in the body like a complex parameter, before any other
var dataNames = new HashSet<string> { "json_data", "jsondata", "JSONData", "json", "input_json", "result_json", "json_table", "dt_json", "input",
    "query", "for_sql", "for_mysql", "text", "file_data", "binary_data", "description" };
// The leading '@' is stripped so that @text matches. Only string-typed parameters qualify.
bool IsData(ParameterSyntax p) => p.Type.ToString() is "string" or "String" && dataNames.Contains(p.Identifier.Text.TrimStart('@'));
// rank for choosing which complex parameter goes in the body: the bulkiest kind
int BodyRank(TypeSyntax t)
{
    // Ranks from the code below: byte[] or DataTable gives 4, Party[] or List<Party> gives 3, a
    // plain class gives 2, int[] or List<string> gives 1, and a nullable gives 0.
    var s = t.ToString();
    if (s == "byte[]" || s == "Byte[]" || s.Contains("DataTable") || s.Contains("DataSet")) return 4;
    if (t is ArrayTypeSyntax at) return IsSimple(at.ElementType) ? 1 : 3;
    if (t is GenericNameSyntax g || (t is QualifiedNameSyntax q2 && q2.Right is GenericNameSyntax))
    {
        var gn = t as GenericNameSyntax ?? (GenericNameSyntax)((QualifiedNameSyntax)t).Right;
        return gn.TypeArgumentList.Arguments.All(IsSimple) ? 1 : 3;
    }
    if (t is NullableTypeSyntax) return 0;
    return 2;
}

var report = new StringBuilder();
// a simple type name that the source file reaches through `using [static] Outer.Class;` is written in full
TypeSyntax Qualify(TypeSyntax t, CompilationUnitSyntax cu)
{
    var usings = cu.Usings.Select(u => u.Name.ToString()).ToList();
    // A name that is the right side of a qualified name or sits in a member access is already
    // reached through its qualifier, so it is left alone.
    var rewritten = t.ReplaceNodes(t.DescendantNodesAndSelf().OfType<SimpleNameSyntax>().Where(n => !(n.Parent is QualifiedNameSyntax q && q.Right == n) && !(n.Parent is MemberAccessExpressionSyntax)),
        (orig, n) =>
        {
            var name = orig.Identifier.Text;
            // Names declared at top level, or not nested anywhere, are kept as written.
            if (topLevel.Contains(name) || !nested.TryGetValue(name, out var outers)) return (SyntaxNode)n;
            // Qualification needs exactly one containing type among the file's using directives.
            // With none or several, the name is reported and left as it is.
            var hit = outers.Where(o => usings.Contains(o)).ToList();
            if (hit.Count != 1) { report.AppendLine($"  cannot qualify {name} ({string.Join(",", outers)})"); return (SyntaxNode)n; }
            // For example, under `using ABServer.Report;`, Row becomes ABServer.Report.Row.
            // Keeping the trivia preserves the spacing around the name.
            return SyntaxFactory.ParseTypeName(hit[0] + "." + n.ToString()).WithTriviaFrom(n);
        });
    return rewritten;
}
// Each build file is parsed once, with its path, and reused for all seven services.
var trees = srcFiles.Select(f => (f, CSharpSyntaxTree.ParseText(File.ReadAllText(f), parseOpts, f))).ToList();
foreach (var (cls, iface) in services)
{
    var ops = new List<(MethodDeclarationSyntax m, string file)>();
    var units = new Dictionary<MethodDeclarationSyntax, CompilationUnitSyntax>();
    var seen = new Dictionary<string, string>();
    var implementers = new List<string>();
    foreach (var (f, tree) in trees)
    {
        // Only classes declared directly in a namespace are taken, and since the loop spans every
        // tree, the parts of a partial class in different files are merged.
        foreach (var cd in tree.GetRoot().DescendantNodes().OfType<ClassDeclarationSyntax>().Where(c => c.Identifier.Text == cls && c.Parent is BaseNamespaceDeclarationSyntax))
        {
            var ns = ((BaseNamespaceDeclarationSyntax)cd.Parent).Name.ToString();
            if (ns != "ABServer") continue;
            // Files whose class names the interface in its base list are counted for the report
            // only.
            if (cd.BaseList != null && cd.BaseList.Types.Any(b => b.Type.ToString() == iface)) implementers.Add(Path.GetFileName(f));
            foreach (var m in cd.Members.OfType<MethodDeclarationSyntax>())
            {
                // Non-public, static, explicit-interface and generic methods are not operations.
                if (!m.Modifiers.Any(SyntaxKind.PublicKeyword) || m.Modifiers.Any(SyntaxKind.StaticKeyword) || m.ExplicitInterfaceSpecifier != null || m.TypeParameterList != null) continue;
                // The key is the name plus the parameter types as written, e.g.
                // "Save(string,int)". The same key in a later file is reported and dropped, so the
                // first file in ordinal order wins.
                var sig = m.Identifier.Text + "(" + string.Join(",", m.ParameterList.Parameters.Select(p => p.Type.ToString())) + ")";
                var rel = Path.GetRelativePath(Path.Combine(root, "001_ABServer"), f);
                if (seen.TryGetValue(sig, out var other)) { report.AppendLine($"{cls}: {sig} twice: {other} and {rel} (one kept)"); continue; }
                seen[sig] = rel;
                ops.Add((m, rel));
                units[m] = (CompilationUnitSyntax)tree.GetRoot();
            }
        }
    }
    // Overloads have different keys, so both are kept; they are only reported.
    foreach (var g in ops.GroupBy(o => o.m.Identifier.Text).Where(g => g.Count() > 1))
        report.AppendLine($"{cls}: overload {g.Key}: " + string.Join(" | ", g.Select(o => o.file)));
    report.AppendLine($"{cls}: {ops.Count} operations; ': {iface}' in {implementers.Count} files");

    var multi = new List<string>();
    var body = new StringBuilder();
    foreach (var (m, file) in ops)
    {
        var ps = m.ParameterList.Parameters;
        bool IsOut(ParameterSyntax p) => p.Modifiers.Any(SyntaxKind.OutKeyword);
        var inParams = ps.Where(p => !IsOut(p)).ToList();
        // A parameter is complex if its type is not simple or if it is a data string.
        var complex = inParams.Where(p => !IsSimple(p.Type) || IsData(p)).ToList();
        ParameterSyntax bodyParam = null;
        // A data string ranks 5, above every type rank. Since OrderByDescending is stable, a tie
        // goes to the parameter declared first.
        if (complex.Count > 0) bodyParam = complex.OrderByDescending(p => IsData(p) ? 5 : BodyRank(p.Type)).First(); // stable: first of the bulkiest kind
        // Every other in-parameter, with '@' stripped, becomes a query variable; out parameters
        // never appear.
        var query = inParams.Where(p => p != bodyParam).Select(p => p.Identifier.Text.TrimStart('@')).ToList();
        // For Save(string id, int n, Party p), p is the body and the template is
        // "Save?id={id}&n={n}".
        var uri = m.Identifier.Text + (query.Count > 0 ? "?" + string.Join("&", query.Select(q => q + "={" + q + "}")) : "");
        // Complex parameters that are not the body stay in the query as JSON text and are listed
        // in the file header.
        if (complex.Count > 1) multi.Add($"{m.Identifier.Text} (body: {bodyParam.Identifier.Text}; JSON in the query: {string.Join(", ", complex.Where(c => c != bodyParam).Select(c => c.Identifier.Text))})");
        var hasOut = ps.Any(IsOut);
        var style = hasOut ? "WrappedResponse" : "Bare";
        body.AppendLine($"        // {file}");
        body.AppendLine("        [OperationContract]");
        // An operation with no body parameter is a GET; otherwise it is a POST.
        if (bodyParam == null)
            body.AppendLine($"        [WebGet(UriTemplate = \"{uri}\", BodyStyle = WebMessageBodyStyle.{style}, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]");
        else
            body.AppendLine($"        [WebInvoke(Method = \"POST\", UriTemplate = \"{uri}\", BodyStyle = WebMessageBodyStyle.{style}, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]");
        var cu = units[m];
        // Attributes are dropped and types qualified, while modifiers and default values stay as
        // written.
        var plist = string.Join(", ", ps.Select(p => p.WithAttributeLists(default).WithType(Qualify(p.Type, cu)).ToString().Trim()));
        // Whitespace is collapsed so that a parameter list spread over several lines fits on one
        // line.
        body.AppendLine($"        {Qualify(m.ReturnType, cu).ToString().Trim()} {m.Identifier.Text}({Regex.Replace(plist, "\\s+", " ")});");
        body.AppendLine();
    }
    var sb = new StringBuilder();
    sb.AppendLine($"// Contract of {cls}: every public method of the class, generated from its source files.");
    sb.AppendLine("// Bindings, as they work on Mono 6.8's WebServiceHost: JSON in and out. Simple parameters (string, numbers, bool,");
    sb.AppendLine("// Guid, DateTime, enums) go in the UriTemplate query string; an operation with no other is a WebGet. One complex");
    sb.AppendLine("// parameter (class, List<>, DataTable, byte[], ...) is the Bare body of a WebInvoke POST: Mono fails on a wrapped");
    sb.AppendLine("// body of two or more parameters. Where an operation has two or more complex parameters, the bulkiest one (DataTable");
    sb.AppendLine("// or byte[], then a list of objects, then an object, then a list of simple values) is the body, and each other one");
    sb.AppendLine("// goes in the query string as JSON text, read by JsonQueryStringConverter, which the host adds to every endpoint");
    sb.AppendLine("// through JsonWebHttpBehavior (JsonWebHttpBehavior.cs). A query variable left out arrives as its type's");
    sb.AppendLine("// default (null, 0, false, the enum's 0), not as the C# default value. An out parameter makes the response wrapped");
    sb.AppendLine("// ({\"<Op>Result\": ...}); Mono's WebServiceHost leaves the out value itself out of the reply.");
    sb.AppendLine("// A string parameter that carries data of any length (json_data, jsondata, JSONData, json, input_json, result_json,");
    sb.AppendLine("// json_table, dt_json, input, query, text, file_data, description) is the body, as a JSON string (\"...\"), before");
    sb.AppendLine("// any complex parameter: Mono drops a request line over about 16 KB.");
    if (multi.Count > 0)
    {
        sb.AppendLine("// Operations with two or more complex parameters:");
        foreach (var s in multi) sb.AppendLine("//   " + s);
    }
    sb.AppendLine("using System;");
    sb.AppendLine("using System.Collections.Generic;");
    sb.AppendLine("using System.Data;");
    sb.AppendLine("using System.ServiceModel;");
    sb.AppendLine("using System.ServiceModel.Web;");
    sb.AppendLine("using ABGeneral;");
    sb.AppendLine("using Integration;");
    sb.AppendLine();
    sb.AppendLine("namespace ABServer");
    sb.AppendLine("{");
    sb.AppendLine("    [ServiceContract]");
    sb.AppendLine($"    public interface {iface}");
    sb.AppendLine("    {");
    // TrimEnd removes the blank line left after the last operation.
    sb.Append(body.ToString().TrimEnd()).AppendLine();
    sb.AppendLine("    }");
    sb.AppendLine("}");
    // In check mode nothing is written; only the report shows what would change.
    if (mode == "write") File.WriteAllText(Path.Combine(outDir, iface + ".cs"), sb.ToString());
    foreach (var s in multi) report.AppendLine($"  multi-complex: {s}");
}
// The report for all seven services is printed once, at the end.
Console.Write(report);

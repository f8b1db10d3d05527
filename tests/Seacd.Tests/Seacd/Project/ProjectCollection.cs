using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>The tests that set Project.Current run one after another.</summary>
    [CollectionDefinition(Name)]
    public class ProjectCollection
    {
        public const string Name = "Seacd project";
    }
}

// Stand-in for the outside forum library whose namespaces CartList.aspx.cs imports and never calls.
namespace Discuz.Forum { }
namespace Discuz.Entity { }
namespace Discuz.Common { }
namespace Discuz.Config { }

// Namespaces that some scripts import but that hold none of the types they use. The scripts
// compile as one assembly, so empty declarations are enough for their using directives.
namespace Assets.Plugins { }
namespace Assets.Scripts.Data { }
namespace Assets.Scripts.Game.UI { }
namespace sCloud { }
namespace UnityConst { }

// Stand-in: namespaces that the game's scripts only name in `using` lines (UnityEngine.Networking,
// UnityEngine.SocialPlatforms, the DG.Tweening tween library and the FyberPlugin ad SDK). Nothing of
// them is called; this file is compiled together with src/.
namespace UnityEngine.Networking {}
namespace UnityEngine.SocialPlatforms {}
namespace DG.Tweening {}
namespace FyberPlugin {}

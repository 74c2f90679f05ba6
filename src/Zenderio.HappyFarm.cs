/// <summary>
/// The game's own namespace, named in a using by SettingsBar and GameFacebook; it holds no types.
/// </summary>
namespace Zenderio.HappyFarm
{
}

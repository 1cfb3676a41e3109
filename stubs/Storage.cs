// Stand-in for XNA's Microsoft.Xna.Framework.Storage: the code only names it in a using; saving
// goes through the EasyStorage stand-in.
namespace Microsoft.Xna.Framework.Storage
{
}

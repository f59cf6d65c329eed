using System.CodeDom.Compiler;
using System.Xml.Serialization;
namespace Field.Caching.Synchronization
{
}

// Namespaces that files of assembly Common import without taking a type from them.
// Only imports of Common's own files (002-005, 010) belong here: an empty namespace is not seen by
// another assembly, so those that Field's or the Droid head's files import are declared in
// 006_Field/src/Namespaces.cs and 008_FieldAppdroid/src/Namespaces.cs.

namespace RalsaRo.RPC.Definition
{
}

using System.Diagnostics.CodeAnalysis;

namespace Wcct
{}

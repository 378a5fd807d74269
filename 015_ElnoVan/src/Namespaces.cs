// Namespaces that this assembly's own files import and that hold no type of their own here:
// the threading utilities (ThreadInvoker, PriorityQueue, the timer's helpers) live in ElnoVan.
namespace TELVEVIO.ThreadingUtilities.Collections { }
namespace TELVEVIO.ThreadingUtilities.Invocation { }
namespace TELVEVIO.ThreadingUtilities.Serialization { }

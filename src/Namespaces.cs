// Namespaces the files import and nothing else names.
namespace Common { }
namespace Page { }
namespace Gadget { }
namespace GARTEDOR.Game { }
namespace NisekoiNetwork { }

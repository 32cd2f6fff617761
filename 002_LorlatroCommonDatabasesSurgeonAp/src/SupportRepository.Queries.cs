using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Databases.SurgeonApp
{
}

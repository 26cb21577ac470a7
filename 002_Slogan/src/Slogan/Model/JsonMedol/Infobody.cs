/*
 * Declares an internal class Infobody that has no members at all.
 */
using Newtonsoft.Json;

namespace Slogan.Model.JsonMedol
{
    class Infobody
    {
    }

}

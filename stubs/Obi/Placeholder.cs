namespace Obi { internal class Placeholder__ {} }

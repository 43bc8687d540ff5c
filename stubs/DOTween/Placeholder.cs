namespace DG.Tweening { internal class Placeholder__ {} }

namespace Assets.Scripts.Model
{
    // Enemy states 7 to 9 fly along the sky path; 1 to 6 walk.
    public static class EnemyState
    {
        public const int Flying = 7;
        public const int FlyingFrozen = 9;
    }
}

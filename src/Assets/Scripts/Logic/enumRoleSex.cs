namespace ZaldaDor.Logic
{
    // Sex of a role (role property "Sex"); also the model id of the player models
    public enum enumRoleSex
    {
        RoleSex_Boy = 0,
        RoleSex_Girl = 1,
    }
}

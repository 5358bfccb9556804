using GameFramework.Fsm;
using GameFramework.Procedure;

namespace TelroDor
{
    /// <summary>
    /// The running game: owns the one Game, starts it on enter and drives it every frame.
    /// </summary>
    public class ProcedureMain : ProcedureBase
    {
        private Game _game;

        public Game GetGame()
        {
            return _game;
        }

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            _game = new Game();
            _game.Start();
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            _game.Update(elapseSeconds, realElapseSeconds);
        }
    }
}

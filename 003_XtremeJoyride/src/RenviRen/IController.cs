using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
	/// <summary>
	/// What the game mode asks of a vehicle's controller each frame: input and
	/// needle updates, head-up display drawing and damage feedback.
	/// </summary>
	public interface IController
	{
		void Update();

		void Draw( SpriteBatch sb );

		/// <summary>
		/// takes no amount, so each call stands for one loss
		/// </summary>
		void TriggerHealthLoss();
	}
}
